/*
 * Wraps a LiteNetLib client that talks to one server peer. Connect starts the manager and dials
 * with the shared connection key, and Poll dispatches pending events, which the listener turns
 * into Connected and Received. Send goes reliably and in order, and does nothing until the server
 * peer has connected.
 */
using System;
using LiteNetLib;

namespace Elbevo.Core.Networking
{
    /// <summary>
    /// One connection to the game server over LiteNetLib; events are raised from Poll.
    /// </summary>
    public class LiteNetTransport
    {
        public const string ConnectionKey = "elbevo";

        private readonly EventBasedNetListener _listener = new();
        private readonly NetManager _client;
        private NetPeer _server;

        public event Action Connected;
        public event Action<byte[]> Received;

        public LiteNetTransport()
        {
            _client = new NetManager(_listener);
            _listener.PeerConnectedEvent += peer =>
            {
                _server = peer;
                Connected?.Invoke();
            };
            _listener.NetworkReceiveEvent += (peer, reader, channel, deliveryMethod) =>
            {
                // The payload is copied out before the reader is recycled.
                Received?.Invoke(reader.GetRemainingBytes());
                reader.Recycle();
            };
        }

        public void Connect(string host, int port)
        {
            _client.Start();
            _client.Connect(host, port, ConnectionKey);
        }

        public void Poll() => _client.PollEvents();

        public void Send(byte[] data) => _server?.Send(data, DeliveryMethod.ReliableOrdered);
    }
}
