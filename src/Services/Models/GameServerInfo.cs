/*
 * Holds an IP string, empty by default, and a port number.
 */
namespace Elbevo.Services.Models
{
    public class GameServerInfo
    {
        public string Ip { get; set; } = string.Empty;
        public int Port { get; set; }
    }
}
