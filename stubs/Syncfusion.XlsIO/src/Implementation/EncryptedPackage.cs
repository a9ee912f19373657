// Stand-in helper: an xlsx package inside the password-encrypted container (agile encryption:
// AES-256 in CBC mode, SHA-512). NPOI holds the container (POIFS), gives the classes of the
// encryption description (written here with the XML serializer), parses it and checks a password;
// NPOI 2.7.2 implements neither its segment ciphers nor the description's saving, so the package's
// 4096-byte segments and the keys are ciphered here with .NET's AES.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using NPOI.OpenXmlFormats.Encryption;
using NPOI.POIFS.Crypt;
using NPOI.POIFS.Crypt.Agile;
using NPOI.POIFS.FileSystem;

namespace Syncfusion.XlsIO.Implementation
{
    internal static class EncryptedPackage
    {
        private const int SpinCount = 100000;

        private static readonly NPOI.POIFS.Crypt.HashAlgorithm Sha512 = NPOI.POIFS.Crypt.HashAlgorithm.sha512;

        // The block keys of the verifier input, verifier hash, key value and the two integrity values.
        private static readonly byte[] VerifierInputBlock = { 0xfe, 0xa7, 0xd2, 0x76, 0x3b, 0x4b, 0x9e, 0x79 };
        private static readonly byte[] VerifierValueBlock = { 0xd7, 0xaa, 0x0f, 0x6d, 0x30, 0x61, 0x34, 0x4e };
        private static readonly byte[] KeyValueBlock = { 0x14, 0x6e, 0x0b, 0xe7, 0xab, 0xac, 0xd0, 0xd6 };
        private static readonly byte[] IntegrityKeyBlock = { 0x5f, 0xb2, 0xad, 0x01, 0x0c, 0xb9, 0xe1, 0xf6 };
        private static readonly byte[] IntegrityValueBlock = { 0xa0, 0x67, 0x7f, 0x02, 0xb2, 0x2c, 0x84, 0x33 };

        internal static bool IsEncrypted(POIFSFileSystem container) => container.Root.HasEntry("EncryptionInfo");

        /// <summary>Writes the package encrypted with the password.</summary>
        internal static void Write(byte[] package, string password, Stream output)
        {
            byte[] keySalt = RandomNumberGenerator.GetBytes(16), passwordSalt = RandomNumberGenerator.GetBytes(16);
            byte[] secretKey = RandomNumberGenerator.GetBytes(32), verifier = RandomNumberGenerator.GetBytes(16), hmacKey = RandomNumberGenerator.GetBytes(64);
            byte[] passwordHash = CryptoFunctions.HashPassword(password, Sha512, passwordSalt, SpinCount);

            var data = new MemoryStream();
            data.Write(BitConverter.GetBytes((long)package.Length));
            for (int offset = 0, block = 0; offset < package.Length; offset += 4096, block++)
            {
                data.Write(Encrypt(secretKey, Iv(keySalt, BitConverter.GetBytes(block)), package.AsSpan(offset, Math.Min(4096, package.Length - offset)).ToArray()));
            }
            byte[] encrypted = data.ToArray();

            var passwordKey = new CT_PasswordKeyEncryptor
            {
                saltSize = 16, blockSize = 16, keyBits = 256, hashSize = 64, spinCount = SpinCount, saltValue = passwordSalt,
                cipherAlgorithm = ST_CipherAlgorithm.AES, cipherChaining = ST_CipherChaining.ChainingModeCBC, hashAlgorithm = ST_HashAlgorithm.SHA512,
                encryptedVerifierHashInput = Encrypt(PasswordKey(passwordHash, VerifierInputBlock), passwordSalt, verifier),
                encryptedVerifierHashValue = Encrypt(PasswordKey(passwordHash, VerifierValueBlock), passwordSalt, SHA512.HashData(verifier)),
                encryptedKeyValue = Encrypt(PasswordKey(passwordHash, KeyValueBlock), passwordSalt, secretKey),
            };
            var description = new CT_Encryption
            {
                keyData = new CT_KeyData
                {
                    saltSize = 16, blockSize = 16, keyBits = 256, hashSize = 64, saltValue = keySalt,
                    cipherAlgorithm = ST_CipherAlgorithm.AES, cipherChaining = ST_CipherChaining.ChainingModeCBC, hashAlgorithm = ST_HashAlgorithm.SHA512,
                },
                dataIntegrity = new CT_DataIntegrity
                {
                    encryptedHmacKey = Encrypt(secretKey, Iv(keySalt, IntegrityKeyBlock), hmacKey),
                    encryptedHmacValue = Encrypt(secretKey, Iv(keySalt, IntegrityValueBlock), HMACSHA512.HashData(hmacKey, encrypted)),
                },
                keyEncryptors = new CT_KeyEncryptors { keyEncryptor = new List<CT_KeyEncryptor> { new CT_KeyEncryptor { Item = passwordKey } } },
            };

            // The description follows its version (4.4) and flags (0x40).
            var info = new MemoryStream();
            info.Write(new byte[] { 4, 0, 4, 0, 0x40, 0, 0, 0 });
            var xml = new XmlDocument();
            using (var writer = xml.CreateNavigator().AppendChild())
            {
                new XmlSerializer(typeof(CT_Encryption)).Serialize(writer, description);
            }
            // The serializer writes the key encryptor's URI by its enumeration name: it is set here.
            ((XmlElement)xml.GetElementsByTagName("keyEncryptor")[0]).SetAttribute("uri", EncryptionDocument.ENCRYPTION_PASSWORD);
            xml.InsertBefore(xml.CreateXmlDeclaration("1.0", "UTF-8", "yes"), xml.DocumentElement);
            using (var writer = XmlWriter.Create(info, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
            {
                xml.Save(writer);
            }

            var container = new POIFSFileSystem();
            container.CreateDocument(new MemoryStream(info.ToArray()), "EncryptionInfo");
            container.CreateDocument(new MemoryStream(encrypted), "EncryptedPackage");
            container.WriteFileSystem(output);
        }

        /// <summary>The package of an encrypted container; ArgumentException when the password is missing or wrong.</summary>
        internal static byte[] Read(POIFSFileSystem container, string password)
        {
            if (string.IsNullOrEmpty(password))
            {
                throw new ArgumentException("The workbook is encrypted: a password is needed to open it.");
            }
            // NPOI looks its agile-encryption classes up among the loaded assemblies.
            RuntimeHelpers.RunClassConstructor(typeof(AgileDecryptor).TypeHandle);
            var info = new EncryptionInfo(container);
            var decryptor = info.Decryptor;
            if (!decryptor.VerifyPassword(password))
            {
                throw new ArgumentException("The password does not open this workbook.");
            }
            byte[] key = decryptor.GetSecretKey().GetEncoded();
            var data = new MemoryStream();
            using (var stream = container.CreateDocumentInputStream("EncryptedPackage"))
            {
                stream.CopyTo(data);
            }
            byte[] encrypted = data.ToArray();
            long length = BitConverter.ToInt64(encrypted, 0);
            var package = new MemoryStream();
            using var aes = Aes.Create();
            aes.Key = key;
            for (int offset = 8, block = 0; offset < encrypted.Length; offset += 4096, block++)
            {
                byte[] iv = CryptoFunctions.GenerateIv(info.Header.HashAlgorithm, info.Header.KeySalt, BitConverter.GetBytes(block), info.Header.BlockSize);
                package.Write(aes.DecryptCbc(encrypted.AsSpan(offset, Math.Min(4096, encrypted.Length - offset)), iv, PaddingMode.None));
            }
            package.SetLength(length);
            return package.ToArray();
        }

        // The keys and initialization vectors are derived as the decryptor derives them when reading.
        private static byte[] PasswordKey(byte[] passwordHash, byte[] blockKey) => CryptoFunctions.GenerateKey(passwordHash, Sha512, blockKey, 32);

        private static byte[] Iv(byte[] salt, byte[] blockKey) => CryptoFunctions.GenerateIv(Sha512, salt, blockKey, 16);

        /// <summary>AES-CBC of the bytes, padded with zeros to whole blocks.</summary>
        private static byte[] Encrypt(byte[] key, byte[] iv, byte[] bytes)
        {
            using var aes = Aes.Create();
            aes.Key = key;
            Array.Resize(ref bytes, (bytes.Length + 15) / 16 * 16);
            return aes.EncryptCbc(bytes, iv, PaddingMode.None);
        }
    }
}
