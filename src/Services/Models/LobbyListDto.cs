/*
 * Maps each lobby's Guid to its LobbyDto; the dictionary starts null.
 */
using System;
using System.Collections.Generic;

namespace Elbevo.Services.Models
{
    public class LobbyListDto
    {
        public Dictionary<Guid, LobbyDto> Lobbies { get; set; }
    }
}
