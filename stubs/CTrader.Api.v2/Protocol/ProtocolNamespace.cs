// Stand-in for the cTrader Open API client: callers import CTrader.Api.v2.Protocol, so the namespace must exist.
namespace CTrader.Api.v2.Protocol
{
    // Holds nothing; the messages themselves sit in the global namespace.
    internal static class ProtocolNamespace
    {
    }
}
