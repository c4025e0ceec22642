/*
 * Listens for HTTP requests on a local port, parses each body as a JSON MsgFromMt and pushes it to
 * every subscribed observer. Start runs a background loop that issues one accept at a time.
 * ListenerCallback reads the body, queues it to OnNext and replies with an empty 200. Stop cancels
 * the loop and closes the listener.
 */
using WelroTor.Lib.Data;
using MoreLinq;
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Reactive.Disposables;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace WelroTor.Lib.Copier2Common
{
    public enum MtOperation
    {
        UpdateOpenOrders = 1,
        UpdateHistoryOrders = 2,
        SetStatus = 3,
        OpenSettings = 4
    }

    public interface IMtConnect : IObservable<MsgFromMt>
    {
        Task Start(string url = "http://localhost", int port = 9999);
        void Stop();
    }

    public class MtHttpMessageService : IMtConnect
    {
        private HttpListener? _listener = null;
        private CancellationTokenSource? _cts = null;
        private ConcurrentDictionary<int, IObserver<MsgFromMt>> _observers = new ConcurrentDictionary<int, IObserver<MsgFromMt>>();

        public async Task Start(string url = "http://localhost", int port = 9999)
        {
            _cts = new CancellationTokenSource();
            _listener = new HttpListener();
            // With the defaults the prefix is the url, a colon, port 9999 and the trailing slash
            // that HttpListener requires.
            _listener.Prefixes.Add($"{url}:{port}/");
            _listener?.Start();

            // The returned task completes only when this loop sees the cancellation, so awaiting
            // Start lasts until Stop is called.
            await Task.Factory.StartNew(() =>
            {
                while (true)
                {
                    if (_cts.IsCancellationRequested) break;

                    try
                    {
                        NonblockingListener();
                    }
                    catch (Exception)
                    {
                    }
                }
            });
        }

        public void Stop()
        {
            _cts?.Cancel();
            _listener?.Close();
        }

        #region Private methods

        /// <summary>
        /// Starts one asynchronous accept and blocks the loop thread until that accept completes,
        /// so the loop does not spin.
        /// </summary>
        public void NonblockingListener() => _listener?.BeginGetContext(ListenerCallback, _listener).AsyncWaitHandle.WaitOne();

        public void ListenerCallback(IAsyncResult result)
        {
            // A request that completes after Stop is dropped without being read or answered.
            if (_cts?.IsCancellationRequested == true) return;

            _listener = (HttpListener?)result.AsyncState;

            try
            {
                var context = _listener?.EndGetContext(result);
                var request = context?.Request;

                var streamReader = new System.IO.StreamReader(request?.InputStream!, request?.ContentEncoding!);
                var content = streamReader.ReadToEnd();
                streamReader.Close();
                // Parsing and observer delivery run on another task, so the 200 reply does not
                // wait for them.
                Task.Factory.StartNew(() => OnNext(content));

                var response = context?.Response;
                if (response != null)
                {
                    response.StatusCode = 200;
                    response.ContentType = "text/plain";

                    response.OutputStream?.Write(new byte[] { }, 0, 0);
                    response.OutputStream?.Close();
                }
            }
            catch (Exception)
            {
            }
        }

        private void OnNext(string msg)
        {
            if (string.IsNullOrWhiteSpace(msg)) return;
            var msgCollection = JsonSerializer.Deserialize<MsgFromMt>(msg);
            _observers.ForEach(x => x.Value.OnNext(msgCollection!));
        }

        #endregion Private methods

        #region IObservable methods

        /// <summary>
        /// Observers are keyed by hash code, so subscribing the same observer twice keeps one
        /// entry, and disposing either subscription removes it.
        /// </summary>
        public IDisposable Subscribe(IObserver<MsgFromMt> observer)
        {
            var hashcode = observer.GetHashCode();
            _observers.AddOrUpdate(hashcode, observer, (key, old) => observer);
            return Disposable.Create(() => OnObserverDispose(hashcode));
        }

        private void OnObserverDispose(int key) => _observers.TryRemove(key, out var _);

        #endregion IObservable methods
    }
}
