/*
 * A control implements Preset to be prepared with its modal window and user control.
 */
using System.Windows.Controls;

namespace WelroTor.Lib.UI.Windows.Modal.Models
{
    public interface IModalControl
    {
        void Preset(ModalWindow modal, UserControl control);
    }
}
