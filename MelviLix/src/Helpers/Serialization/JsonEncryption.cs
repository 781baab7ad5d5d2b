/*
 * Encrypts a JSON string with AES under a password-derived key, and reverses it. Encryption draws
 * a fresh 16-byte salt and derives a 32-byte key with PBKDF2 over 10,000 iterations. It returns
 * Base64 of the salt, then the IV, then the ciphertext. Decryption reads that layout back in the
 * same order, so both sides must keep the salt size, iteration count and key size in step.
 */
using System.Security.Cryptography;

namespace MelviLix.Helpers.Serialization
{
    public class JsonEncryption
    {
        // Method for AES encrypting JSON string
        public static string EncryptJsonString(string jsonString, string password)
        {
            var salt = GenerateRandomSalt();
            // A new salt on every call means the same text and password give different output each
            // time.
            var key = DeriveKeyFromPassword(password, salt);

            using (var aesAlgorithm = Aes.Create())
            {
                aesAlgorithm.Key = key;
                // A fresh random IV per call, stored in clear after the salt so decryption can
                // restore it.
                aesAlgorithm.GenerateIV();

                using (var memoryStream = new MemoryStream())
                {
                    // Write salt and IV to memoryStream
                    memoryStream.Write(salt, 0, salt.Length);
                    memoryStream.Write(aesAlgorithm.IV, 0, aesAlgorithm.IV.Length);

                    using (var cryptoStream = new CryptoStream(memoryStream, aesAlgorithm.CreateEncryptor(),
                               CryptoStreamMode.Write))
                    {
                        using (var streamWriter = new StreamWriter(cryptoStream))
                        {
                            streamWriter.Write(jsonString);
                        }
                    }

                    // This runs after the CryptoStream has been disposed, which writes the final
                    // padded block. MemoryStream.ToArray still works after the stream has been
                    // closed.
                    return Convert.ToBase64String(memoryStream.ToArray());
                }
            }
        }

        // Method for decrypting AES encrypted JSON string
        public static string DecryptJsonString(string encryptedBase64String, string password)
        {
            using var memoryStream = new MemoryStream(Convert.FromBase64String(encryptedBase64String));
            // Read salt from memoryStream
            var salt = new byte[16];
            // The first 16 bytes are the salt, matching the size GenerateRandomSalt produces.
            memoryStream.Read(salt, 0, salt.Length);
            var key = DeriveKeyFromPassword(password, salt);

            using var aesAlgorithm = Aes.Create();
            aesAlgorithm.Key = key;

            // Read IV from memoryStream
            var iv = new byte[aesAlgorithm.IV.Length];
            // The IV length comes from the new Aes instance (16 bytes), so the ciphertext starts
            // at offset 16 + 16 = 32.
            memoryStream.Read(iv, 0, iv.Length);
            aesAlgorithm.IV = iv;

            using var cryptoStream = new CryptoStream(memoryStream, aesAlgorithm.CreateDecryptor(),
                CryptoStreamMode.Read);
            using var streamReader = new StreamReader(cryptoStream);
            return streamReader.ReadToEnd();
        }

        private static byte[] GenerateRandomSalt()
        {
            var salt = new byte[16];
            using (var rng = RandomNumberGenerator.Create()) rng.GetBytes(salt);
            return salt;
        }

        private static byte[] DeriveKeyFromPassword(string password, byte[] salt)
        {
            const int iterations = 10000;
            const int keySize = 256; // in bits

            using var pbkdf2Params = new Rfc2898DeriveBytes(password, salt, iterations);
            // 256 / 8 = 32 bytes, which gives Aes a 256-bit key.
            return pbkdf2Params.GetBytes(keySize / 8);
        }
    }
}
