/*
 * Failure state carrying a required detail text alongside the fixed description Error.
 */
using Garlario.MAP.Common.Units.Guards;

namespace Garlario.MAP.Contracts.Application.Deployment.PackageStates
{
    public class Error : IPackageStatus
    {
        public Error([NotNull] string detailedErrorDescription)
        {
            // Checked before assignment so the stored detail matches the [NotNull] promise on the
            // property.
            PreCondition.AssertNotNull(detailedErrorDescription, $@"{nameof(DetailedErrorDescription)}");
            DetailedErrorDescription = detailedErrorDescription;
        }

        [NotNull]
        public string DetailedErrorDescription { get; }

        public string Description => "Error";
    }
}
