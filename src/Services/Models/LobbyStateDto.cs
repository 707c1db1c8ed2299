/*
 * Names a lobby's host and lists its players; Players starts null, HostName empty.
 */
using System;
using System.Collections.Generic;

namespace Elbevo.Services.Models
{
    public class LobbyStateDto
    {
        public string HostName { get; set; } = string.Empty;
        public Guid HostId { get; set; }
        public List<PlayerDto> Players { get; set; }
    }
}
