/*
 * Carries a success flag, a message and a lobby id together.
 */
namespace Elbevo.Services.Models
{
    public class CreateResultDto
    {
        public bool Success { get; set; }
        public string Message { get; set; }
        public string LobbyId { get; set; }
    }
}
