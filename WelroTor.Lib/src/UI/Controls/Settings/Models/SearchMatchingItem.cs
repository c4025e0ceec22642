/*
 * Search result that brings a matching setting into view. Focus activates the item's tab button,
 * finds the setting control of Type among that tab's Settings and focuses it. The found control is
 * cached in _item. When an ordinary focus attempt fails, the control is focused by force and its
 * background fades from a fixed color to transparent over two seconds.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using WelroTor.Lib.UI.Controls.Settings.Controls.SettingControls;
using WelroTor.Lib.UI.Controls.Settings.Controls.TabButton;
using WelroTor.Lib.UI.Controls.Settings.Controls.Tabs;
using Color = System.Windows.Media.Color;

namespace WelroTor.Lib.UI.Controls.Settings.Models;

public class SearchMatchingItem
{
    public Type Type { get; }
    /// <summary>
    /// Static, so every item shares one animation instance.
    /// </summary>
    private static readonly ColorAnimation SearchAnimation = new(Color.FromRgb(195, 224, 248), Colors.Transparent, new(TimeSpan.FromSeconds(2)));
    private readonly TabButton _button;
    private readonly ObservableCollection<ISettingTab> _tabs;
    private ISettingControl _item;

    public SearchMatchingItem(TabButton button, Type itemType, ObservableCollection<ISettingTab> tabCollection)
    {
        _button = button;
        Type = itemType;
        _tabs = tabCollection;
    }

    public void Focus()
    {
        _button.State = TabButtonState.Active;
        InitItem();
        // If no matching control was found, only the tab button is activated.
        if (_item is not System.Windows.Controls.UserControl control) return;
        if (!control.Focus())
        {
            ForcedFocus(control);
            Helpers.StartAnimation(control, SearchAnimation);
        }
    }

    private void InitItem()
    {
        // A null result is not cached, so the lookup repeats on each Focus call.
        if (_item == null)
        {
            if (Type.GetInterfaces().Any(i => i == typeof(ISettingControl)))
            {
                // First throws InvalidOperationException when no tab in the collection has the
                // button's TabType.
                ISettingTab baseTab = _tabs.First(t => t.GetType() == _button.TabType);
                _item = baseTab.BaseContext.Settings.FirstOrDefault(i => i.GetType() == Type);
                if (baseTab is not System.Windows.Controls.UserControl control) return;
                // Forces a layout pass on the tab before the control is focused.
                control.UpdateLayout();
            }
        }
    }

    private void ForcedFocus(System.Windows.Controls.UserControl control)
    {
        // Focusable is raised only for the Focus call and then restored. Keyboard focus then goes
        // back to the element that held it before.
        bool focusable = control.Focusable;
        var lastFocused = Keyboard.FocusedElement;
        if (!focusable)
        {
            control.Focusable = true;
        }

        control.Focus();
        if (!focusable)
        {
            control.Focusable = false;
        }

        lastFocused?.Focus();
    }
}
