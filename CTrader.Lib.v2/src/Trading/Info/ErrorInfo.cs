/*
 * Pairs an error message with a type string; both are set once by the constructor.
 */
namespace CTrader.Lib.v2.Trading.Info
{
    public class ErrorInfo
    {
        public string Message { get; }

        public string Type { get; }

        public ErrorInfo(string message, string type)
        {
            Message = message;
            Type = type;
        }
    }
}
