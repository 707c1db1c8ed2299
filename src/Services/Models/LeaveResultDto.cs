/*
 * Carries a success flag and a message that defaults to empty.
 */
namespace Elbevo.Services.Models
{
    public class LeaveResultDto
    {
        public bool Success { get; set; }
        public string Message { get; set; } = string.Empty;
    }
}
