/*
 * Contract for a tab item that exposes only a read-only header string.
 */
namespace Garlario.IoT.Client.ConfigurationTool.ViewModel
{
    public interface ITabItem
    {
        string Header { get; }
    }
}
