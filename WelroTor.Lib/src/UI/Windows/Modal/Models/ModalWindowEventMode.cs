/*
 * Modal window event modes; Open is zero and the default, Close is one.
 */
namespace WelroTor.Lib.UI.Windows.Modal.Models
{
    public enum ModalWindowEventMode
    {
        Open,
        Close
    }
}
