/*
 * Describes one lobby: host name, host Guid and player count.
 */
using System;

namespace Elbevo.Services.Models
{
    public class LobbyDto
    {
        public string HostName { get; set; } = string.Empty;
        public Guid HostId { get; set; }
        public int NumPlayers { get; set; }
    }
}
