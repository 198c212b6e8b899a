/*
 * Lists the icon kinds a balloon message can carry; None is zero.
 */
namespace Garlario.Utilities.Gui.Controls
{
    public enum BalloonIcon
    {
        None = 0,
        Information = 1,
        Exclamation = 2,
        Critical = 3,
    }
}
