/*
 * Provides sortable column headers for a list viewer. Each HeaderViewModel holds a shared item
 * collection, the column it reads and a sorting handler, which defaults to a culture-aware string
 * sort on that column. Each Sorting call flips the header between Top and Bottom alignment and
 * then, when a collection and a handler are present, runs the handler, which rebuilds the
 * collection in its new order. ListViewerHeaders wraps the given header view models for display
 * and shows a border on every header except the first.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using WelroTor.Lib.UI.Commands.Base;
using System.Windows;
using System.Windows.Media;

namespace WelroTor.Lib.UI.Controls.ListViewer.Controls
{
    public class HeaderViewModel : BaseViewModel
    {
        public static System.Action<HeaderViewModel> DefaultStringSortingHandler = context =>
        {
            // The sort works on a copy, and the same ObservableCollection instance is cleared and
            // refilled afterwards so bindings to it stay attached.
            var source = context.Collection.ToList();

            switch (context.SortAlignment)
            {
                // Top sorts ascending by the string in ColumnIndex, using current-culture
                // comparison.
                case AlignmentY.Top:
                        source.Sort((a,b) => 
                                    string.Compare(
                                    a.ItemValues[context.ColumnIndex], 
                                    b.ItemValues[context.ColumnIndex], 
                                    global::System.StringComparison.CurrentCulture));
                    break;
                case AlignmentY.Bottom:
                        // Bottom maps a compare result of 1 to -1 and any other nonzero result to
                        // 1, giving the opposite order to Top.
                        source.Sort((a,b) => 
                                    string.Compare(
                                    a.ItemValues[context.ColumnIndex], 
                                    b.ItemValues[context.ColumnIndex], 
                                    global::System.StringComparison.CurrentCulture) switch {
                                        0 => 0,
                                        1 => -1,
                                        _ => 1,
                                     });
                    break;
            }

            // Any alignment other than Top or Bottom leaves source unsorted, so the collection is
            // refilled in its original order.
            context.Collection.Clear();
            foreach (var result in source)
            {
                context.Collection.Add(result);
            }
        };

        private RelayCommand _sortToggleCommand;
        private Visibility _borderVisibility = Visibility.Hidden;
        private string _textHeader;
        private AlignmentY _sortAlignment;

        public RelayCommand SortingCommand =>
                _sortToggleCommand ??= new RelayCommand(obLine => Sorting());
        
        public global::System.Action<HeaderViewModel>? SortingHandler { get; set; }
        public ObservableCollection<ListViewerItem>? Collection { get; set; }
        public int ColumnIndex { get; set; }

        public HeaderViewModel(string textHeader, global::System.Action<HeaderViewModel>? sortingHandler = default)
        {
            TextHeader = textHeader;
            // Passing no handler selects the default string sort.
            SortingHandler = sortingHandler ?? DefaultStringSortingHandler;
        }

        public void Sorting()
        {
            // The alignment flips before the null checks, so the direction changes even when no
            // sort runs; starting from the default Top, the first call sorts with Bottom.
            SortAlignment = SortAlignment == AlignmentY.Top 
                          ? AlignmentY.Bottom 
                          : AlignmentY.Top;

            if (Collection is null) return;
            if (SortingHandler is null) return;

            SortingHandler.Invoke(this);
        }

        public Visibility BorderVisibility
        {
            get => _borderVisibility;
            set => Set(ref _borderVisibility, value);
        }

        public string TextHeader 
        {
            get => _textHeader;
            set => Set(ref _textHeader, value);
        }

        public AlignmentY SortAlignment
        {
            get => _sortAlignment;
            set => Set(ref _sortAlignment, value);
        }
    }

    public partial class ListViewerHeaders
    {
        public ObservableCollection<Header> Headers { get; set; }
        public HeaderViewModel[] HeadersContext { get; set; }

        public ListViewerHeaders(params HeaderViewModel[] headers)
        {
            InitializeComponent();
            
            DataContext = this;

            // With no headers or only one, the method returns here and leaves Headers and
            // HeadersContext unset.
            if (headers is null || headers.Length <= 1) return;

            Headers = new ObservableCollection<Header>();
            HeadersContext = headers;

           for (var i = 0; i < HeadersContext.Length; i++)
            {
                // The border is hidden on the first header and shown on each later one.
                headers[i].BorderVisibility = i == 0 ? Visibility.Hidden : Visibility.Visible;
                Headers.Add(new Header(headers[i]));
            }
        }
    }
}
