// Stand-in for the cTrader Open API client (OpenClient): no network; DemoServer plays the broker's server.
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Threading;
using System.Threading.Tasks;
using CTrader.Api.v2.Exceptions;
using Google.Protobuf;

namespace CTrader.Api.v2
{
    /// <summary>
    /// A connection to the Open API as a stream of messages. It makes no network call: every message
    /// sent is handled by <see cref="Server"/>, an in-memory broker that holds one account for this client
    /// instance (a new client starts with a freshly seeded account; see DemoServer).
    ///
    /// How answers match requests:
    /// - Messages are handled one at a time, in the order SendMessage was called, on a worker thread.
    ///   Everything a message causes is emitted (OnNext) before the next message is handled.
    /// - Each request other than the five trading requests gets exactly one answer: its own response
    ///   type (ProtoOATraderReq gets ProtoOATraderRes, ProtoOAReconcileReq gets ProtoOAReconcileRes, and
    ///   so on, with the request's CtidTraderAccountId where the response has that field), or on failure
    ///   ProtoOAErrorRes when the request names an account, else ProtoErrorRes. So the n-th answer
    ///   (a *Res, ProtoOAErrorRes or ProtoErrorRes) on a client belongs to its n-th such request.
    /// - The trading requests (new order, cancel order, amend order, amend position SL/TP, close position)
    ///   get no response: they answer with ProtoOAExecutionEvent(s), or with one ProtoOAOrderErrorEvent.
    /// - ProtoOASpotEvent and ProtoOAExecutionEvent also come unasked: spots after ProtoOASubscribeSpotsRes
    ///   and on a price change, execution events for trades made through DemoServer's hooks.
    /// - clientMsgId is accepted but not echoed (the messages have no field for it).
    /// Observers are called on that worker, so an observer must not block waiting for a later answer
    /// (await it instead); an observer that throws is skipped for that message.
    /// The server wants ProtoOAApplicationAuthReq first, then ProtoOAAccountAuthReq before account requests.
    /// </summary>
    public class OpenClient : IObservable<IMessage>, IDisposable
    {
        private readonly object _gate = new object();
        private readonly List<IObserver<IMessage>> _observers = new List<IObserver<IMessage>>();
        private Task _queue = Task.CompletedTask;
        private bool _isConnected;
        private bool _isDisposed;

        /// <summary>
        /// Port, heartbeat, request rate and transport mean nothing without a network and are ignored;
        /// a host containing "live" makes the account a live one.
        /// </summary>
        public OpenClient(string host, int port, TimeSpan heartbeatInterval, int maxRequestPerSecond, bool useWebSocket)
        {
            if (string.IsNullOrWhiteSpace(host))
            {
                throw new ArgumentException("The host is empty.", nameof(host));
            }

            Server = new DemoServer(this, host.Contains("live", StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The in-memory broker behind this client; tests use its hooks to act as the trader or the market.
        /// </summary>
        public DemoServer Server { get; }

        public Task Connect()
        {
            lock (_gate)
            {
                if (_isDisposed)
                {
                    throw new ConnectionException(new ObjectDisposedException(nameof(OpenClient)));
                }

                _isConnected = true;
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Queues the message for the server and returns once it is queued, as a send would; the answer
        /// comes through the observable.
        /// </summary>
        public Task SendMessage<T>(T message, ProtoOAPayloadType payloadType, string clientMsgId = null) where T : IMessage
        {
            if (message == null)
            {
                return Task.FromException(new ArgumentNullException(nameof(message)));
            }

            lock (_gate)
            {
                if (_isDisposed)
                {
                    return Task.FromException(new ObjectDisposedException(nameof(OpenClient)));
                }

                if (!_isConnected)
                {
                    return Task.FromException(new InvalidOperationException("The client is not connected."));
                }
            }

            // A copy, so that a caller changing the message after sending does not change the request.
            IMessage copy = message.Descriptor.Parser.ParseFrom(message.ToByteString());
            Enqueue(() => Server.Handle(copy, payloadType));
            return Task.CompletedTask;
        }

        public IDisposable Subscribe(IObserver<IMessage> observer)
        {
            if (observer == null)
            {
                throw new ArgumentNullException(nameof(observer));
            }

            lock (_gate)
            {
                if (!_isDisposed)
                {
                    _observers.Add(observer);
                    return Disposable.Create(() =>
                    {
                        lock (_gate)
                        {
                            _observers.Remove(observer);
                        }
                    });
                }
            }

            observer.OnCompleted();
            return Disposable.Empty;
        }

        /// <summary>
        /// Ends the stream: every observer gets OnCompleted, and nothing more is sent or emitted.
        /// </summary>
        public void Dispose()
        {
            IObserver<IMessage>[] observers;

            lock (_gate)
            {
                if (_isDisposed)
                {
                    return;
                }

                _isDisposed = true;
                _isConnected = false;
                observers = _observers.ToArray();
                _observers.Clear();
            }

            foreach (IObserver<IMessage> observer in observers)
            {
                observer.OnCompleted();
            }
        }

        /// <summary>
        /// Runs work on the single worker, after all work queued before it.
        /// </summary>
        internal Task Enqueue(Action work)
        {
            lock (_gate)
            {
                _queue = _queue.ContinueWith(_ => work(), CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.Default);
                return _queue;
            }
        }

        internal void Emit(IMessage message)
        {
            IObserver<IMessage>[] observers;

            lock (_gate)
            {
                if (_isDisposed)
                {
                    return;
                }

                observers = _observers.ToArray();
            }

            foreach (IObserver<IMessage> observer in observers)
            {
                try
                {
                    observer.OnNext(message);
                }
                catch (Exception)
                {
                    // One observer's failure must not stop the stream for the others.
                }
            }
        }
    }
}
