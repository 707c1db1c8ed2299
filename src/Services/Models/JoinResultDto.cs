/*
 * Carries a success flag and a message, which starts null.
 */
namespace Elbevo.Services.Models
{
    public class JoinResultDto
    {
        public bool Success { get; set; }

        public string Message { get; set; }
    }
}
