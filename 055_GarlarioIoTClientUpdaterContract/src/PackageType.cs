/*
 * Package kinds, valued 0 to 3 in declaration order.
 */
namespace Garlario.IoT.Client.Updater.Contracts
{
    public enum PackageType
    {
        App,
        Module,
        ControlApplication,
        ParserParameter,
    }
}
