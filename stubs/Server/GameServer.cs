// Stand-in for the game server: accepts clients over LiteNetLib and, on a start request, sends each
// client its player id, in order of connection, and the player list, in NetworkManager's format.
using LiteNetLib;

public class GameServer
{
    private readonly NetManager _server;
    private readonly List<NetPeer> _peers = new();

    public int Port => _server.LocalPort;

    public GameServer(int port)
    {
        var listener = new EventBasedNetListener();
        _server = new NetManager(listener) { UnsyncedEvents = true };
        listener.ConnectionRequestEvent += request => request.AcceptIfKey("elbevo");
        listener.PeerConnectedEvent += peer => _peers.Add(peer);
        listener.PeerDisconnectedEvent += (peer, info) => _peers.Remove(peer);
        listener.NetworkReceiveEvent += (peer, reader, channel, deliveryMethod) =>
        {
            if (reader.GetByte() == 0)
                StartMatch();
            reader.Recycle();
        };
        _server.Start(port);
    }

    private void StartMatch()
    {
        var ids = Enumerable.Range(0, _peers.Count).Select(i => (byte)i).ToArray();
        for (var i = 0; i < _peers.Count; i++)
            _peers[i].Send(ids.Prepend((byte)ids.Length).Prepend((byte)i).Prepend((byte)1).ToArray(), DeliveryMethod.ReliableOrdered);
    }

    public void Stop() => _server.Stop();
}
