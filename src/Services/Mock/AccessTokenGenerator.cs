/*
 * Builds a JWT signed with HMAC-SHA256. Its subject is a GUID that stays fixed for the process,
 * its display name is derived from that GUID, and it expires one hour after creation.
 */
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Text;
using Microsoft.IdentityModel.Tokens;

namespace Elbevo.Services.Mock
{
    public static class AccessTokenGenerator
    {
        /// <summary>
        /// Generated once when the type initialises, so every token from one run carries the same
        /// subject and name.
        /// </summary>
        private static Guid id = Guid.NewGuid();

        public static string CreateAccessToken()
        {
            string key = "YOUR_JWT_SIGNING_KEY_PLACEHOLDER_AT_LEAST_32_BYTES";
            var tokenHandler = new JwtSecurityTokenHandler();
            var signingKey = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(key));
            var signingCred = new SigningCredentials(signingKey, SecurityAlgorithms.HmacSha256);
            // The name takes the first four characters of the GUID string, e.g. "3f2a9c1e-…" gives
            // "Player 3f2a".
            var clientClaims = new[]
            {
                new Claim("sub", id.ToString()),
                new Claim("name", $"Player {id.ToString().Substring(0, 4)}"),
            };
            var jwtToken = new JwtSecurityToken(
                claims: clientClaims,
                expires: DateTime.UtcNow.AddHours(1),
                signingCredentials: signingCred
            );

            return tokenHandler.WriteToken(jwtToken);
        }
    }
}
