/*
 * Holds the comment text edited by the label message control, starting from the value passed to
 * its constructor.
 */
namespace WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.LabelMessage
{
    public class LabelMessageViewModel : BaseViewModel
    {
        private string _text;
        public string Text
        {
            get { return _text; }
            set { Set(ref _text, value); }
        }

        public LabelMessageViewModel(string stringValue)
        {
            Text = stringValue;
        }
    }
}
