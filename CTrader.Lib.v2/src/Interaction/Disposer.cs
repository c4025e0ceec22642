using System;
using System.Collections.Generic;

namespace CTrader.Lib.v2.Interaction
{
    /// <summary>
    /// Holds disposables until Dispose, so each added item is disposed even if the caller
    /// keeps no other reference to it.
    /// </summary>
    public class Disposer
    {
        private readonly List<IDisposable> _disposeItems;

        public Disposer()
        {
            _disposeItems = new List<IDisposable>();
        }

        /// <summary>
        /// Disposes every item, then forgets all entries, so a second call disposes
        /// nothing.
        /// </summary>
        public void Dispose()
        {
            foreach (IDisposable disposable in _disposeItems)
            {
                disposable.Dispose();
            }

            _disposeItems.Clear();
        }

        public void Add(IDisposable item)
        {
            _disposeItems.Add(item);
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
