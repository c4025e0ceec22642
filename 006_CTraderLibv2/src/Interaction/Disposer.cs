using System;
using System.Collections.Generic;

namespace CTrader.Lib.v2.Interaction
{
    /// <summary>
    /// Holds disposables by weak reference, so it never keeps them alive; anything already
    /// collected is skipped on Dispose.
    /// </summary>
    public class Disposer
    {
        private readonly List<WeakReference<IDisposable>> _disposeItems;

        public Disposer()
        {
            _disposeItems = new List<WeakReference<IDisposable>>();
        }

        /// <summary>
        /// Disposes every item still reachable, then forgets all entries, so a second call disposes
        /// nothing.
        /// </summary>
        public void Dispose()
        {
            foreach (WeakReference<IDisposable> reference in _disposeItems)
            {
                if (reference.TryGetTarget(out IDisposable disposable))
                {
                    disposable.Dispose();
                }
            }

            _disposeItems.Clear();
        }

        public void Add(IDisposable item)
        {
            _disposeItems.Add(new WeakReference<IDisposable>(item));
        }

        public void AddRange(IEnumerable<IDisposable> collection)
        {
            foreach (IDisposable item in collection)
            {
                Add(item);
            }
        }
    }
}
