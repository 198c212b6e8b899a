/*
 * Exception raised when importing an SSL certificate fails. It has the usual message and
 * inner-exception constructors, and its protected constructor rebuilds it during serialization.
 */
using System;
using System.Runtime.Serialization;

namespace Garlario.IoT.Client.ConfigurationTool.Exceptions
{
    [Serializable]
    public class FailedToImportSslCertificateException: Exception
    {
        public FailedToImportSslCertificateException()
        {
        }

        public FailedToImportSslCertificateException(string message) : base(message)
        {
        }

        public FailedToImportSslCertificateException(string message, Exception inner) : base(message, inner)
        {
        }

        protected FailedToImportSslCertificateException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
