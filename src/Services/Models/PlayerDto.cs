/*
 * Pairs a player's Guid with a display name that defaults to empty.
 */
using System;

namespace Elbevo.Services.Models
{
    public class PlayerDto
    {
        public Guid PlayerId { get; set; }

        public string PlayerName { get; set; } = string.Empty;
    }
}
