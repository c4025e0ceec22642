/*
 * Backs the list editor: it keeps the item collection, the text fields and validity flags of the
 * entry row, and the commands the XAML binds to. Adding an item runs Validate over the parallel
 * Texts, IsValids and IsValidsPredicates arrays, builds the item through CreateItemHandler,
 * appends it and clears the fields. Header view models share the same Collection and receive their
 * column index whenever the collection or the header array is replaced. Each command is created on
 * first access and reused after that.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using WelroTor.Lib.UI.Commands.Base;
using WelroTor.Lib.UI.Controls.ListViewer.Controls;
using WelroTor.Lib.UI.Windows.Modal;

namespace WelroTor.Lib.UI.Controls.ListViewer.ViewModels
{
    public class ListViewerViewModel : BaseViewModel
    {
        private RelayCommand<ListViewer, ListViewerItem> _editItemCommand;
        private RelayCommand<ListViewerItem> _removeItemCommand;
        private RelayCommand _buttonCommand;
        private RelayCommand _textBoxEnterCommand;
        private RelayCommand<ModalWindow> _applyCommand;
        private RelayCommand<ModalWindow> _cancelCommand;

        private ObservableCollection<ListViewerItem> _collection;
        /// <summary>
        /// Selects the item style dictionary that the ListViewer control merges; an empty value
        /// picks the default file.
        /// </summary>
        public readonly string ItemStyleVer;

        public RelayCommand<ListViewer, ListViewerItem> EditItemCommand =>
            _editItemCommand ?? (_editItemCommand = new RelayCommand<ListViewer, ListViewerItem>(
                (list, item) =>
                {
                    if (list != null && item != null)
                    {
                        // Editing works only when the first input control is an AliasInputSet. The
                        // item is removed from the list and its values are loaded back into fresh
                        // alias fields marked valid, so they can be changed and added again.
                        var alias = list.Inputs.Children[0] as Settings.Controls.SettingControls.SymbolNameMapping.Controls.AliasInputSet.AliasInputSet;
                        if (alias != null)
                        {
                            Collection.Remove(item);
                            alias.Context.AliasCollection.Clear();
                            foreach (var str in item.ItemValues)
                            {
                                var field = alias.Context.CreateField();
                                field.Context.Value = str;
                                field.Context.IsValid = true;

                                alias.Context.AliasCollection.Add(field);
                            }
                        }
                    }
                }));

        public RelayCommand<ListViewerItem> RemoveItemCommand =>
            _removeItemCommand ?? (_removeItemCommand = new RelayCommand<ListViewerItem>(item =>
            {
                if (item != null)
                {
                    Collection.Remove(item);
                }
            }));

        public RelayCommand ButtonCommand =>
            _buttonCommand ?? (_buttonCommand = new RelayCommand(_ => AddItem()));

        public RelayCommand TextBoxEnterCommand =>
            _textBoxEnterCommand ?? (_textBoxEnterCommand = new RelayCommand(_ => AddItem()));

        public RelayCommand<ModalWindow> ApplyCommand =>
            _applyCommand ?? (_applyCommand =
                new RelayCommand<ModalWindow>(modal =>
                {
                    // The optional hook runs before the result is set and the window closes.
                    PreApplyHandler?.Invoke();
                    modal.DialogResult = true;
                    modal.Close();
                }));

        public RelayCommand<ModalWindow> CancelCommand =>
            _cancelCommand ?? (_cancelCommand =
                new RelayCommand<ModalWindow>(modal =>
                {
                    modal.DialogResult = false;
                    modal.Close();
                }));

        public ObservableCollection<ListViewerItem> Collection
        {
            get => _collection;
            set
            {
                // Headers are repointed after the swap so they read the new collection instead of
                // the old one.
                Set(ref _collection, value);
                UpdateHeaderContexts();
            }
        }

        public Func<string[], ListViewerItem> CreateItemHandler { get; set; }
        public Func<string, bool>[] IsValidsPredicates { get; set; }
        public Action PreApplyHandler { get; set; }

        public ListViewerViewModel(Func<string[], ListViewerItem> createItemHandler, IEnumerable<ListViewerItem> collection, int itemValueCount = 1, string itemStyleVer = "")
        {
            ItemStyleVer = itemStyleVer;
            CreateItemHandler = createItemHandler;
            // The items are copied into a new ObservableCollection; a null source gives an empty
            // list.
            Collection = new ObservableCollection<ListViewerItem>(collection ?? new List<ListViewerItem>());

            InitDefaultProperties(itemValueCount);
        }

        private void InitDefaultProperties(int count)
        {
            // All four arrays get the same length, which Validate and AddItem depend on. Each
            // field starts empty and valid, with no extra predicate.
            Texts = new string[count];
            Placeholders = new string[count];
            IsValids = new bool[count];
            IsValidsPredicates = new Func<string, bool>[count];

            for (var i = 0; i < count; i++)
            {
                Texts[i] = string.Empty;
                Placeholders[i] = string.Empty;
                IsValids[i] = true;
                IsValidsPredicates[i] = null;
            }
        }

        protected virtual bool Validate()
        {
            for (var j = 0; j < IsValids.Length; j++)
            {
                // Empty text is always invalid, and a predicate runs only on non-empty text.
                // Example: with two fields "x" and "" and no predicates, IsValids becomes true,
                // false and the method returns false.
                IsValids[j] = !string.IsNullOrEmpty(Texts[j]);
                if (IsValids[j] && IsValidsPredicates[j] != null)
                {
                    IsValids[j] = IsValidsPredicates[j](Texts[j]);
                }
            }
            return IsValids.All(v => v);
        }

        public virtual void AddItem()
        {
            if (!Validate())
            {
                return;
            }

            // The handler receives the live Texts array, whose slots are cleared below;
            // ListViewerItem clones the array it is given. A null result adds nothing and keeps
            // the typed text.
            var item = CreateItemHandler(Texts);
            if (item == null)
            {
                return;
            }

            Collection.Add(item);

            // Fields are cleared only after a successful add, so rejected input stays in place for
            // correction.
            for (var i = 0; i < Texts.Length; i++)
            {
                Texts[i] = string.Empty;
            }
        }

        private void UpdateHeaderContexts()
        {
            if (HeaderContexts == null)
            {
                return;
            }

            // Header i gets column index i, so header order matches the order of the item values.
            for (var i = 0; i < HeaderContexts.Length; i++)
            {
                HeaderContexts[i].Collection = Collection;
                HeaderContexts[i].ColumnIndex = i;
            }
        }

        private string[] _texts;
        private string[] _placeholders;
        private string _buttonText;
        private bool[] _isValids;
        private HeaderViewModel[] _headerContexts;

        public string[] Texts
        {
            get => _texts;
            set => Set(ref _texts, value);
        }
        public string[] Placeholders
        {
            get => _placeholders;
            set => Set(ref _placeholders, value);
        }
        public string ButtonText
        {
            get => _buttonText;
            set => Set(ref _buttonText, value);
        }
        public bool[] IsValids
        {
            get => _isValids;
            set => Set(ref _isValids, value);
        }
        public HeaderViewModel[] HeaderContexts
        {
            get => _headerContexts;
            set
            {
                // Set reports whether the value changed, and headers are updated only in that
                // case.
                if (Set(ref _headerContexts, value))
                {
                    UpdateHeaderContexts();
                }
            }
        }
    }
}
