using System;
using System.Collections.Generic;
using System.Linq;
using Elbevo.Core.Networking.Types.Types;

namespace Elbevo.Core.Networking
{
    /// <summary>
    /// The match messages: a start request is one byte; a match start is its type, this client's
    /// player id, the player count and each player's id.
    /// </summary>
    public class NetworkManager
    {
        public const byte StartRequest = 0;
        public const byte MatchStart = 1;

        private readonly LiteNetTransport _transport;

        public event Action OnConnected;
        public event Action<int, List<PlayerData>> OnMatchStarted;

        public NetworkManager(LiteNetTransport transport)
        {
            _transport = transport;
            _transport.Connected += () => OnConnected?.Invoke();
            _transport.Received += OnReceived;
        }

        public void Connect(string ip, int port) => _transport.Connect(ip, port);

        public void Poll() => _transport.Poll();

        public void RequestStart() => _transport.Send(new[] { StartRequest });

        private void OnReceived(byte[] data)
        {
            if (data[0] == MatchStart)
                OnMatchStarted?.Invoke(data[1], data.Skip(3).Take(data[2]).Select(id => new PlayerData { PlayerId = id }).ToList());
        }
    }
}
