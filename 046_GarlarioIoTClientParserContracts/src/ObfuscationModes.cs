namespace Garlario.IoT.Client.Parser.Contracts
{
    /// <summary>
    /// How a property value is hidden: hashed, masked, replaced, or left as is.
    /// The later names are aliases of the same stored values (stored as numbers).
    /// </summary>
    public enum ObfuscationModes
    {
        SHA,

        Hash = SHA,

        Mask,

        Replacement,

        Replace = Replacement,

        PlainText,

        Off = PlainText,

        None = PlainText,

        NotSelected = PlainText,

        NoObfuscation = PlainText
    }
}
