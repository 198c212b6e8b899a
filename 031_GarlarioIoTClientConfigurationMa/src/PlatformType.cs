namespace Garlario.IoT.Client.ConfigurationManagement.Contracts
{
    /// <summary>
    /// Defines the <see cref="PlatformType" />.
    /// </summary>
    public enum PlatformType
    {
        /// <summary>
        /// Defines the FluentEvo.
        /// </summary>
        FluentEvo,

        /// <summary>
        /// Defines the Spark.
        /// </summary>
        Spark,

        /// <summary>
        /// Defines the D300.
        /// </summary>
        D300,

        /// <summary>
        /// Defines the Universal.
        /// </summary>
        Universal,
    }
}
