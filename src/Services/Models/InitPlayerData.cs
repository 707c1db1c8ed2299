/*
 * Holds one count of won games for a player.
 */
namespace Elbevo.Services.Models
{
    public class InitPlayerData
    {
        public int WonGames { get; set; }
    }
}
