/*
 * Manages the row of text fields in which one alias is typed before it is added to a list viewer.
 * The collection starts with two fields, and the plus command appends more up to
 * AliasInputSet.MAX_VALUES. Each field's RemoveEvent is wired back to RemoveField, which refuses
 * to go below two fields. The add command runs Validate first. It then passes the current values
 * to the list's CreateItemHandler and resets the set to two new fields.
 */
using WelroTor.Lib.UI.Commands.Base;
using System.Collections.Generic;
using System.Linq;

namespace WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.SymbolNameMapping.Controls.AliasInputSet
{
    public class AliasInputSetViewModel : BaseViewModel
    {
        private RelayCommand<ListViewer.ListViewer> _buttonAddCommand = null;
        private RelayCommand _buttonPlusCommand = null;

        public RelayCommand<ListViewer.ListViewer> ButtonAddCommand =>
            _buttonAddCommand ??= new RelayCommand<ListViewer.ListViewer>((list) =>
            {
                // A set with any repeated value stops here, and the duplicate fields keep the
                // invalid mark that Validate gave them.
                if (!Validate())
                {
                    return;
                }

                string[] currVals = AliasCollection.Select(a => a.Context.Value).ToArray();
                // The list's view model supplies CreateItemHandler, which builds the item from the
                // field values in their on-screen order. If the handler is null, the conditional
                // invoke yields null and that null is what gets added.
                list.Context.Collection.Add(list.Context.CreateItemHandler?.Invoke(currVals));

                // Resets the set to its two-field starting state so the next alias can be typed.
                AliasCollection.Clear();
                InitAliasCollection();
            });

        public RelayCommand ButtonPlusCommand =>
            _buttonPlusCommand ??= new RelayCommand((object _) =>
            {
                // With MAX_VALUES at 10, a set that already holds 10 fields ignores further
                // clicks.
                if (AliasCollection.Count < AliasInputSet.MAX_VALUES)
                {
                    AliasCollection.Insert(AliasCollection.Count, CreateField());
                }
            });

        public System.Collections.ObjectModel.ObservableCollection<AliasInputField.AliasInputField> AliasCollection { get; set; }

        public AliasInputSetViewModel()
        {
            AliasCollection = new System.Collections.ObjectModel.ObservableCollection<AliasInputField.AliasInputField>();
            InitAliasCollection();
        }

        #region Handlers
        /// <summary>
        /// Two fields is the smallest alias this set produces. RemoveField keeps at least this
        /// many, and AliasList.InitList also skips entries with fewer than two names.
        /// </summary>
        private void InitAliasCollection()
        {
            AliasCollection.Insert(0, CreateField());
            AliasCollection.Insert(1, CreateField());
        }

        public AliasInputField.AliasInputField CreateField()
        {
            AliasInputField.AliasInputField field = new AliasInputField.AliasInputField();
            // This subscription lets each field ask the set to remove it. RemoveField unsubscribes
            // the field before dropping it.
            field.Context.RemoveEvent += RemoveField;

            return field;
        }

        private void RemoveField(AliasInputField.AliasInputField field)
        {
            // Below three fields a removal request is ignored, so the set never shrinks under the
            // two fields it starts with.
            if (AliasCollection.Count <= 2)
            {
                return;
            }

            field.Context.RemoveEvent -= RemoveField;
            string removedValue = field.Context.Value;

            _ = AliasCollection?.Remove(field);
            // After a removal, a value now held by exactly one remaining field is no longer a
            // duplicate, so that field is marked valid again. For example, with fields a, b, b,
            // removing one b leaves a single b, which gets IsValid true.
            List<AliasInputField.AliasInputField> fieldsWithSameValue = AliasCollection?
                .Where(a => a.Context.Value == removedValue)
                .ToList();
            if (fieldsWithSameValue?.Count == 1)
            {
                fieldsWithSameValue.ForEach(a => a.Context.IsValid = true);
            }
        }
        #endregion

        #region Validators

        /// <summary>
        /// Compares each pair once (j starts at i + 1) and marks both members of an equal pair
        /// invalid. For values x, y, x the pair (0, 2) is flagged and the method returns false. It
        /// never sets IsValid back to true, so a field already flagged before the call also makes
        /// it fail.
        /// </summary>
        public bool Validate()
        {
            for (int i = 0; i < AliasCollection.Count; i++)
            {
                for (int j = i + 1; j < AliasCollection.Count; j++)
                {
                    if (AliasCollection[i].Context.Value == AliasCollection[j].Context.Value)
                    {
                        AliasCollection[i].Context.IsValid = false;
                        AliasCollection[j].Context.IsValid = false;
                    }
                }
            }

            return AliasCollection.All(a => a.Context.IsValid);
        }
        #endregion
    }
}
