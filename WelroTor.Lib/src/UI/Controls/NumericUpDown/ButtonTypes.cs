/*
 * Up and Down buttons of the numeric control; Up is value zero.
 */
namespace WelroTor.Lib.UI.Controls.NumericUpDown
{
    public enum ButtonTypes
    {
        Up,
        Down
    }
}
