/*
 * Per-player match data; NetworkManager fills PlayerId from the match-start message.
 */
namespace Elbevo.Core.Networking.Types.Types
{
    public class PlayerData
    {
        public int PlayerId { get; set; }
    }
}
