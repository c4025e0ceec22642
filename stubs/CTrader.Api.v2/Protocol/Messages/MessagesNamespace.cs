// Stand-in for the cTrader Open API client: callers import CTrader.Api.v2.Protocol.Messages, so the namespace must exist.
namespace CTrader.Api.v2.Protocol.Messages
{
    // Holds nothing; the messages themselves sit in the global namespace.
    internal static class MessagesNamespace
    {
    }
}
