/*
 * Abstract base for a settings control that holds the localized label and help text for symbol
 * prefix/suffix settings, reaches its view model through DataContext, and leaves saving to each
 * derived control.
 */
namespace WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls.PrefixSuffix
{
  using System.Windows.Controls;

  using Common.Dependency.Terminal;
  using Common.Localization;

  public abstract partial class PrefixSuffix: UserControl, ISettingControl
  {
    public static LocalizationItem Label = new LocalizationItem( @"Allow symbol name auto-configuration", nameof( Label ) );

    /// <summary>
    /// Each key comes from nameof on the field, so renaming a field also changes its localization
    /// key.
    /// </summary>
    public static LocalizationItem HelpInfo = new LocalizationItem( "Brokers assign prefixes/suffixes to trading instruments to indicate the account type.\n\n" +
      "If you see an additional symbol at the beginning or at the end of the instrument name in the Market Watch window, you need to specify the symbol in this field for the copying to work properly.\n\n" +
      "Example. The suffix for the instrument on the account is 'm', so when you trade XAUUSD on this account, the instrument code will be displayed as XAUUSDm, therefore you need to add the m (without quotes) in the 'Suffix' field.", nameof( HelpInfo ) );

    public abstract bool Save(ITerminalViewModel terminal);

    /// <summary>
    /// Yields null when DataContext is unset or holds another type, because it uses an as cast.
    /// </summary>
    public PrefixSuffixViewModel Context => DataContext as PrefixSuffixViewModel;

    protected PrefixSuffix()
    {
      InitializeComponent();
    }
  }
}
