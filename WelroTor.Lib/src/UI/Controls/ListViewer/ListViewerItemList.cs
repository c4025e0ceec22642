/*
 * Holds list rows as string arrays and turns delimited text into typed lists and back.
 * ListViewerItemList splits the text on its first separator and builds one item per piece through
 * InitList. The two-value list then splits each piece again on the second separator into a key and
 * a value. Stringify and Join render the list through each item's ToString.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using MoreLinq;

namespace WelroTor.Lib.UI.Controls.ListViewer
{
    public class ListViewerItem
    {
        private string[] _itemValues;

        public string[] ItemValues
        {
            get => _itemValues;
            // The array is cloned, so later changes to the caller's array do not alter the item.
            // Null becomes a one-element array holding an empty string.
            set => _itemValues = value?.Clone() as string[] ?? new[] { string.Empty };
        }

        public ListViewerItem()
        {
            ItemValues = null;
        }

        public ListViewerItem(params string[] values)
        {
            ItemValues = values;
        }

        public ListViewerItem(string value = null) : this(new[] { value })
        {
        }

        public override string ToString()
        {
            return ItemValues[0];
        }
    }

    public class ListViewerItemList<T> : List<T> where T : ListViewerItem, new()
    {
        protected string[] Separators;

        public ListViewerItemList(string data = null, string[] separators = null, bool isParse = true)
        {
            Separators = separators ?? new[] { "," };
            if (isParse)
            {
                Parse(data);
            }
        }

        protected void Parse(string data)
        {
            if (!string.IsNullOrWhiteSpace(data))
            {
                InitList(ParseItems(data));
            }
        }

        protected virtual string[] ParseItems(string data)
        {
            // Only the first separator is used and empty pieces are dropped, so "a,,b" yields a
            // and b.
            return data.Split(new[] { Separators[0] }, System.StringSplitOptions.RemoveEmptyEntries);
        }

        protected virtual void InitList(string[] arr)
        {
            foreach (var item in arr)
            {
                var casted = new T();
                // Relies on the parameterless constructor leaving a one-element array, so the
                // piece is written into slot zero.
                casted.ItemValues[0] = item;
                Add(casted);
            }
        }

        public virtual string Stringify(IEnumerable<ListViewerItem> list = null)
        {
            var sb = new StringBuilder();
            var readyToList = list ?? this;
            foreach (var item in readyToList)
            {
                // Every item, the last one included, is followed by the separator, so items a and
                // b give "a,b,". Parsing that text again drops the trailing empty piece.
                sb.Append($"{item}{Separators[0]}");
            }
            return sb.ToString();
        }

        public virtual string Join(string separator = ", ")
        {
            return string.Join(separator, this.Select(x => x.ToString()));
        }

        public void Refill(ObservableCollection<T> collection)
        {
            Clear();
            collection.ForEach(Add);
        }
    }

    public class ListViewerTwoItem : ListViewerItem
    {
        public ListViewerTwoItem()
            : base()
        {
        }

        public ListViewerTwoItem(string[] values)
            : base(values)
        {
        }

        public ListViewerTwoItem(string one, string two)
            : base(new[] { one, two })
        {
        }

        public override string ToString()
        {
            // Always joins with a colon, whatever the list's Separators hold.
            return ItemValues[0] + ":" + ItemValues[1];
        }
    }

    public class ListViewerTwoItemList : ListViewerItemList<ListViewerTwoItem>
    {
        public ListViewerTwoItemList(string data = null, string[] separators = null)
            : base(data, separators ?? new[] { ";", ":" }, false)
        {
            // The base constructor is told not to parse; parsing runs here, after Separators holds
            // the ";" and ":" defaults or the caller's pair.
            Parse(data);
        }

        protected override void InitList(string[] arr)
        {
            foreach (var item in arr)
            {
                // With the defaults, "a:1;b:2;c" gives the pieces a:1, b:2 and c. Only pieces that
                // split into exactly two parts become items, so c and a:1:2 are skipped.
                var keyval = item.Split(new[] { Separators[1] }, System.StringSplitOptions.RemoveEmptyEntries);

                if (keyval.Length == 2)
                {
                    Add(new ListViewerTwoItem(keyval));
                }
            }
        }
    }
}
