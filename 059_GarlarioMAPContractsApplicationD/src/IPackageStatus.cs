/*
 * Common contract for package states, each exposing only a text description.
 */
namespace Garlario.MAP.Contracts.Application.Deployment
{
    public interface IPackageStatus
    {
        string Description { get; }
    }
}
