/*
 * Keeps one refresh token, its expiry and a user id in a single file under the local application
 * data folder, encrypted with Windows DPAPI (ProtectedData). StoreRefreshToken turns the data into
 * a small XML document, encodes it as UTF-16 bytes, protects it for the current user with entropy
 * from the entropy repository, and writes it to the file. GetRefreshToken reverses each step: it
 * reads the file, unprotects it, decodes it and parses the XML. A read succeeds only when the
 * entropy repository returns the same bytes it gave at store time and the same Windows user is
 * running.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using JALRANIX.BIT.ModelChecker.API.Avt;
using JetBrains.Annotations;

namespace JALRANIX.BIT.ModelChecker.API.Services.Implementation
{
    internal class TokenRepository : ITokenRepository
    {
        /// <summary>
        /// Location of the encrypted token file, fixed at construction.
        /// </summary>
        [NotNull] private readonly string _filePath;
        [NotNull] private readonly IEntropyRepository _entropyRepository;

        public TokenRepository([NotNull] IEntropyRepository entropyRepository, string filePath = null)
        {
            _entropyRepository = entropyRepository ?? throw new ArgumentNullException(nameof(entropyRepository));
            // When no path is given, the file goes in a subfolder of the current user's
            // LocalApplicationData folder.
            _filePath = filePath ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "Autodesk", "BIT", "details.dat");
        }

        /// <summary>
        /// Invalid or stale input clears storage instead of being written, so a later
        /// GetRefreshToken returns null. For example, an expiry one hour in the past deletes any
        /// existing file and writes nothing.
        /// </summary>
        public void StoreRefreshToken(AvtAuthData authData)
        {
            if (authData == null ||
                string.IsNullOrWhiteSpace(authData.RefreshToken) ||
                authData.RefreshTokenExpiry.ToUniversalTime() < DateTime.Now.ToUniversalTime())
            {
                if (File.Exists(_filePath))
                {
                    File.Delete(_filePath);
                }

                return;
            }

            var entropy = _entropyRepository.GetEntropy();
            var data = GetStorageXml(authData);
            // Encoding.Unicode is UTF-16 little-endian, and GetRefreshToken decodes with the same
            // encoding, so the two must change together.
            var byteData = Encoding.Unicode.GetBytes(data.OuterXml);

            var dirPath = Path.GetDirectoryName(_filePath);
            if (!Directory.Exists(dirPath))
            {
                // GetDirectoryName returns null for a root path, and that case throws here.
                Directory.CreateDirectory(dirPath ?? throw new InvalidOperationException("Failed to create directory"));
            }

            var stream = new FileStream(_filePath, FileMode.OpenOrCreate);
            // CurrentUser scope ties the ciphertext to the Windows account that wrote it.
            EncryptDataToStream(byteData, entropy, DataProtectionScope.CurrentUser, stream);
            stream.Close();
        }

        /// <summary>
        /// Returns null when the file does not exist; otherwise the file is decrypted and parsed,
        /// and ParseStorageXml may still return null.
        /// </summary>
        public AvtAuthData GetRefreshToken()
        {
            if (!File.Exists(_filePath))
            {
                return null;
            }

            var entropy = _entropyRepository.GetEntropy();
            var stream = new FileStream(_filePath, FileMode.Open);
            // 5000 is the size of the buffer that the ciphertext is read into before it is
            // unprotected.
            var decryptedArry = DecryptDataFromStream(entropy, DataProtectionScope.CurrentUser, stream, 5000);
            stream.Close();
            var decryptedString = Encoding.Unicode.GetString(decryptedArry);
            return ParseStorageXml(decryptedString);
        }

        /// <summary>
        /// Arguments are checked in this order, and the first failure throws before anything is
        /// protected. If the stream is not writable, nothing is written and no error is raised.
        /// </summary>
        private void EncryptDataToStream(byte[] buffer, byte[] entropy, DataProtectionScope scope, Stream s)
        {
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }
            else if (buffer.Length <= 0)
            {
                throw new ArgumentException("buffer");
            }
            else if (entropy == null)
            {
                throw new ArgumentNullException("entropy");
            }
            else if (entropy.Length <= 0)
            {
                throw new ArgumentException("entropy");
            }
            else if (s == null)
            {
                throw new ArgumentNullException("s");
            }

            // ProtectedData.Protect adds its own header and integrity data, so the output is
            // longer than the input.
            var protectedData = ProtectedData.Protect(buffer, entropy, scope);

            if (s.CanWrite)
            {
                s.Write(protectedData, 0, protectedData.Length);
            }
        }

        /// <summary>
        /// Throws IOException on an unreadable stream. Unprotect throws CryptographicException when
        /// the entropy or the user differs from the ones used at store time.
        /// </summary>
        private byte[] DecryptDataFromStream(byte[] entropy, DataProtectionScope scope, Stream s, int length)
        {
            if (s == null)
            {
                throw new ArgumentNullException("s");
            }
            else if (length <= 0)
            {
                throw new ArgumentException("length");
            }
            else if (entropy == null)
            {
                throw new ArgumentNullException("entropy");
            }
            else if (entropy.Length <= 0)
            {
                throw new ArgumentException("entropy");
            }

            var inBuffer = new byte[length];

            byte[] outBuffer;
            if (s.CanRead)
            {
                s.Read(inBuffer, 0, length);
                outBuffer = ProtectedData.Unprotect(inBuffer, entropy, scope);
            }
            else
            {
                throw new IOException("Could not read the stream.");
            }

            return outBuffer;
        }

        /// <summary>
        /// Builds a document of the form &lt;TokenData&gt;&lt;RefreshToken Token="…"
        /// Expiry="…"/&gt;&lt;User Id="…"/&gt;&lt;/TokenData&gt;.
        /// </summary>
        private XmlDocument GetStorageXml(AvtAuthData data)
        {
            var xmlDoc = new XmlDocument();
            var xmldecl = xmlDoc.CreateXmlDeclaration("1.0", "UTF-8", "yes");
            xmlDoc.AppendChild(xmldecl);
            var root = xmlDoc.CreateElement("TokenData");
            var refreshTokenElement = xmlDoc.CreateElement("RefreshToken");
            var refreshTokenAttribute = xmlDoc.CreateAttribute("Token");
            refreshTokenAttribute.Value = data.RefreshToken;
            refreshTokenElement.Attributes.Append(refreshTokenAttribute);
            var refreshTokenExpiry = xmlDoc.CreateAttribute("Expiry");
            // Expiry is stored as a Windows file time, a count of 100-nanosecond intervals since
            // 1601 UTC, written as a decimal string so ParseStorageXml can read it back with
            // long.TryParse.
            refreshTokenExpiry.Value = data.RefreshTokenExpiry.ToFileTimeUtc().ToString();
            refreshTokenElement.Attributes.Append(refreshTokenExpiry);
            root.AppendChild(refreshTokenElement);

            var userElement = xmlDoc.CreateElement("User");
            var userAttribute = xmlDoc.CreateAttribute("Id");
            userAttribute.Value = data.UserId;
            userElement.Attributes.Append(userAttribute);
            root.AppendChild(userElement);
            xmlDoc.AppendChild(root);
            return xmlDoc;
        }

        /// <summary>
        /// Returns null for an empty string, a missing RefreshToken element, an empty or
        /// non-numeric Expiry, or a missing User element. A missing Token or Id attribute still
        /// yields an object with that property set to null. Malformed XML makes LoadXml throw.
        /// </summary>
        [CanBeNull]
        private AvtAuthData ParseStorageXml(string storedValue)
        {
            if (string.IsNullOrWhiteSpace(storedValue))
            {
                return null;
            }

            var xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(storedValue);
            var refreshNode = xmlDoc.GetElementsByTagName("RefreshToken").Item(0);
            if (refreshNode == null)
            {
                return null;
            }

            var token = refreshNode.Attributes?["Token"]?.Value;
            var expiry = refreshNode.Attributes?["Expiry"]?.Value;
            if (string.IsNullOrWhiteSpace(expiry))
            {
                return null;
            }

            if (!long.TryParse(expiry, out var expiryLong))
            {
                return null;
            }

            // FromFileTimeUtc reverses ToFileTimeUtc and returns a DateTime of Kind Utc.
            var expiryDate = DateTime.FromFileTimeUtc(expiryLong);
            var userNode = xmlDoc.GetElementsByTagName("User").Item(0);
            if (userNode == null)
            {
                return null;
            }

            var userId = userNode.Attributes?["Id"]?.Value;
            return new AvtAuthData
            {
                RefreshToken = token,
                RefreshTokenExpiry = expiryDate,
                UserId = userId
            };
        }
    }
}
