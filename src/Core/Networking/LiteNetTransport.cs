namespace Elbevo.Core.Networking
{
    public class LiteNetTransport
    {
    }
}
