/*
 * Encrypts and decrypts strings with a Rijndael cipher in CBC mode and carries the ciphertext as
 * Base64. Each call derives a key and IV from two parts: a per-machine password, built once in the
 * constructor from a fixed prefix plus the motherboard serial read through WMI, and the caller's
 * property name. A value therefore decrypts only with the same property name on a machine that
 * reports the same serial. For the exception types Decrypt catches, it logs and returns its input
 * unchanged.
 */
using System;
using System.IO;
using System.Management;
using System.Security.Cryptography;
using System.Text;
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.MAP.Contracts.Services.DependencyInjection;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.CloudConnection.Common
{
    /// <summary>
    ///     Provides string based encrypt and decrypt functionality
    /// </summary>
    [ImplementsDIType(typeof(ICryptoService))]
    public class CryptoService : ICryptoService
    {
        #region Constants

        private const int BitsPerByte = 8;
        /// <summary>
        /// Both sizes are in bits; Config divides them by BitsPerByte to get 32 key bytes and 16 IV
        /// bytes.
        /// </summary>
        private const int SymmetricAlgorithmKeySize = 256;
        private const int SymmetricAlgorithmBlockSize = 128;
        /// <summary>
        /// This PBKDF2 iteration count feeds the derivation. Changing it, like changing the
        /// password, gives different keys, and values encrypted earlier no longer decrypt.
        /// </summary>
        private const int Iterations = 1000;

        #endregion

        #region Fields

        private readonly ILoggingChannel _loggingChannel;
        private readonly string _password;
        private readonly byte[] _saltBytes = { 0, 0, 0, 0, 0, 0, 0, 0 };

        #endregion

        #region Constructors

        public CryptoService(ILoggingChannelFactory loggingChannelFactory)
        {
            // This is assigned before the password is built, because GetBoardSerialNumber logs
            // through this channel when the WMI query fails.
            _loggingChannel = loggingChannelFactory.CreateChannel(typeof(CryptoService));

            // If the serial lookup fails, only the prefix remains, so the key differs from one
            // derived with the serial.
            _password = "CRYPTO_PASSWORD_PLACEHOLDER" + GetBoardSerialNumber();
        }

        #endregion

        #region ICryptoService Members

        public string Encrypt(string plainText, string propertyName)
        {
            if (plainText == null)
            {
                // Null passes through as null. Decrypt(null) also returns null, through its
                // ArgumentNullException handler.
                return null;
            }

            byte[] cipherTextBytes;

            var plainTextBytes = Encoding.UTF8.GetBytes(plainText);

            using (var memoryStream = new MemoryStream())
            using (var symmetricAlgorithm = new RijndaelManaged())
            {
                Config(propertyName, symmetricAlgorithm);

                using (var cryptoStream = new CryptoStream(memoryStream, symmetricAlgorithm.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
                    // Closing flushes the final padded block into memoryStream, and ToArray still
                    // works on the closed stream. With the default PKCS7 padding, 20 input bytes
                    // become 32 cipher bytes, which is 44 Base64 characters, and an empty string
                    // becomes one 16-byte block.
                    cryptoStream.Close();
                }

                cipherTextBytes = memoryStream.ToArray();
            }

            return Convert.ToBase64String(cipherTextBytes);
        }

        public string Decrypt(string encryptedText, string propertyName)
        {
            try
            {
                var cipherTextBytes = Convert.FromBase64String(encryptedText);

                using (var symmetricAlgorithm = new RijndaelManaged())
                {
                    // This uses the same derivation as Encrypt, so propertyName must match the
                    // name used to encrypt.
                    Config(propertyName, symmetricAlgorithm);

                    using (var memoryStream = new MemoryStream(cipherTextBytes))
                    using (var cryptoStream = new CryptoStream(memoryStream, symmetricAlgorithm.CreateDecryptor(symmetricAlgorithm.Key, symmetricAlgorithm.IV), CryptoStreamMode.Read))
                    using (var streamReader = new StreamReader(cryptoStream))
                    {
                        try
                        {
                            // By default StreamReader decodes the decrypted bytes as UTF-8, which
                            // matches the encoding used in Encrypt.
                            return streamReader.ReadToEnd();
                        }
                        catch (OutOfMemoryException memoryException)
                        {
                            _loggingChannel.LogException(() => $"OutOfMemoryException during the attempt to decrypt the srDecrypt for Property: '{propertyName}'", memoryException);
                            return encryptedText;
                        }
                        catch (IOException ioException)
                        {
                            _loggingChannel.LogException(() => $"IoException during the attempt to decrypt the srDecrypt for Property: '{propertyName}'", ioException);
                            return encryptedText;
                        }
                    }
                }
            }
            catch (ArgumentNullException argumentNull)
            {
                // These handlers, like the two around ReadToEnd, log the failure and return the
                // input text. Other types, such as a CryptographicException from a mismatched key,
                // are not caught and reach the caller.
                _loggingChannel.LogException(() => $"ArgumentNullException during the attempt to decrypt '{propertyName}'", argumentNull);
                return encryptedText;
            }
            catch (FormatException formatException)
            {
                _loggingChannel.LogException(() => $"FormatException during the attempt to decrypt '{propertyName}'", formatException);
                return encryptedText;
            }
            catch (InvalidOperationException invalidOperation)
            {
                _loggingChannel.LogException(() => $"InvalidOperation during the attempt to decrypt '{propertyName}'", invalidOperation);
                return encryptedText;
            }
            catch (ArgumentException argumentException)
            {
                _loggingChannel.LogException(() => $"ArgumentNullException during the attempt to decrypt '{propertyName}'", argumentException);
                return encryptedText;
            }
        }

        #endregion

        #region Methods

        private void Config(string propertyName, SymmetricAlgorithm symmetricAlgorithm)
        {
            // The key and then the IV are drawn in order from one PBKDF2 stream over password plus
            // property name: the first 32 bytes form the key and the next 16 form the IV. Swapping
            // these calls changes both and breaks decryption of stored values.
            var deriveBytes = new Rfc2898DeriveBytes(_password + propertyName, _saltBytes, Iterations);
            symmetricAlgorithm.KeySize = SymmetricAlgorithmKeySize;
            symmetricAlgorithm.BlockSize = SymmetricAlgorithmBlockSize;
            symmetricAlgorithm.Key = deriveBytes.GetBytes(symmetricAlgorithm.KeySize / BitsPerByte);
            symmetricAlgorithm.IV = deriveBytes.GetBytes(symmetricAlgorithm.BlockSize / BitsPerByte);
            symmetricAlgorithm.Mode = CipherMode.CBC;
        }

        private string GetBoardSerialNumber()
        {
            // This appends the SerialNumber of every baseboard WMI returns, in enumeration order;
            // a null value appends nothing. Any exception is logged and yields an empty string.
            var serialNumberBuilder = new StringBuilder();
            try
            {
                using (var securitySearcher = new ManagementObjectSearcher("SELECT * FROM Win32_BaseBoard"))
                {
                    foreach (var managementObject in securitySearcher.Get())
                    {
                        if (managementObject != null)
                        {
                            serialNumberBuilder.Append(managementObject.GetPropertyValue("SerialNumber"));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _loggingChannel.LogException(() => $"Exception occurred while retrieving board serial number: {e.Message}", e);
                return string.Empty;
            }

            return serialNumberBuilder.ToString();
        }

        #endregion
    }
}
