using System.Security.Cryptography.Xml;
using System.Xml;

namespace Garlario.ErrorHandling
{
    /// <summary>
    /// Checks the XML signature of the content file, so a file edited after signing is refused.
    /// </summary>
    internal static class XMLEncryption
    {
        /// <summary>
        /// Returns true when the document carries exactly one signature and it matches the
        /// document with the key given in the signature.
        /// </summary>
        public static bool CheckXMLSignature(ref XmlDocument xmlDoc)
        {
            XmlNodeList signatures = xmlDoc.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl);
            if (signatures.Count != 1)
            {
                return false;
            }

            SignedXml signedXml = new SignedXml(xmlDoc);
            try
            {
                signedXml.LoadXml((XmlElement)signatures[0]);
                return signedXml.CheckSignature();
            }
            catch (System.Security.Cryptography.CryptographicException)
            {
                return false;
            }
        }
    }
}
