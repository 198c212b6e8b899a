/*
 * Declares showing a balloon message with an optional title and icon.
 */
namespace Garlario.Utilities.Gui.Controls
{
    internal interface IShowBalloon
    {
        void ShowBalloon(string message);
        void ShowBalloon(string message, string title);
        void ShowBalloon(string message, string title, BalloonIcon balloonIcon);
    }
}
