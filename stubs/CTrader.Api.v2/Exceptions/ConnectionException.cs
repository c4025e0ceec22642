// Stand-in for the cTrader Open API client: the error of a failed connection.
using System;

namespace CTrader.Api.v2.Exceptions
{
    public class ConnectionException : Exception
    {
        public ConnectionException(Exception innerException)
            : base("Could not connect to the cTrader Open API server.", innerException)
        {
        }
    }
}
