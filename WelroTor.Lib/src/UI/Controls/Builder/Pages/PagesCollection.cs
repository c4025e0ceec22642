/*
 * Keeps wizard page view models keyed by page kind and chains them in insertion order. For
 * example, adding Main then Connections makes Main the FirstPage, sets Main.Next to Connections
 * and Connections.Prev to Main.
 */
using System;
using System.Collections.Generic;

namespace WelroTor.Lib.UI.Controls.Builder.Pages
{
    public class PagesCollection : Dictionary<BuilderPage, BuilderPageViewModel>
    {
        /// <summary>
        /// Key of the most recently added page, which the next Add links from.
        /// </summary>
        private BuilderPage _lastPage;
        
        public BuilderPage FirstPage { get; private set; }
        
        public new void Add(BuilderPage pageType, BuilderPageViewModel page)
        {
            if (Count == 0)
            {
                FirstPage = pageType;
            }
            else
            {
                this[_lastPage].Next = pageType;
                page.Prev = _lastPage;
            }
            
            base.Add(pageType, page);

            _lastPage = pageType;
        }

        public T? Get<T>() where T : class
        {
            // Types that are not BuilderPageViewModel subclasses give null at once.
            if (!typeof(T).IsSubclassOf(typeof(BuilderPageViewModel))) return default;

            foreach (var page in this)
            {
                // Matches the exact runtime type only, so a subclass of T is not found; the first
                // match in enumeration order wins.
                if (page.Value.GetType() == typeof(T))
                {
                    return (T) Convert.ChangeType(page.Value, typeof(T));
                }
            }

            return default;
        }
    }
}
