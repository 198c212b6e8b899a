namespace Garlario.IoT.Client.Parser.Contracts
{
    /// <summary>
    /// How a property value is hidden: hashed, masked, replaced, or left as is.
    /// </summary>
    public enum ObfuscationModes
    {
        SHA,

        Mask,

        Replacement,

        PlainText
    }
}
