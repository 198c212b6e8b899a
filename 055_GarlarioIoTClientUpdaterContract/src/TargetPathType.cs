/*
 * Root folder kinds an install can target.
 */
namespace Garlario.IoT.Client.Updater.Contracts
{
    public enum TargetPathType
    {
        ProgramFiles,

        CommonApplicationData,

        /// <summary>
        /// Shares value 1 with CommonApplicationData, so the two are indistinguishable at runtime.
        /// </summary>
        ProgramData = CommonApplicationData,

        SystemDrive,
    }
}
