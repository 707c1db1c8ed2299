namespace Elbevo.Core.Networking
{
    public class NetworkManager
    {
        private readonly LiteNetTransport _transport;

        public NetworkManager(LiteNetTransport transport)
        {
            _transport = transport;
        }
    }
}
