/*
 * Exposes three strings, Id, Key1 and Key2, which are stored as Base64 AES ciphertext and
 * decrypted again on every property read. The AES key is never stored whole; it is rebuilt by
 * XOR-ing two byte arrays. Each stored text carries its own 16-byte IV in front of the ciphertext.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace smartALF.Helpers
{
    public static class RevoloudActivation
    {
        private static readonly byte[] PartA = new byte[]
        {
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00
        };

        private static readonly byte[] PartB = new byte[]
        {
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00
        };

        /// <summary>
        /// Each constant holds Base64 text laid out as a 16-byte IV followed by CBC ciphertext.
        /// </summary>
        private const string EncId = "ENCRYPTED_ID_PLACEHOLDER";
        private const string EncKey1 = "ENCRYPTED_KEY1_PLACEHOLDER";
        private const string EncKey2 = "ENCRYPTED_KEY2_PLACEHOLDER";

        /// <summary>
        /// No caching: every read decodes and decrypts again.
        /// </summary>
        public static string Id => Decrypt(EncId);
        public static string Key1 => Decrypt(EncKey1);
        public static string Key2 => Decrypt(EncKey2);

        private static string Decrypt(string encrypted)
        {
            var encryptedBytes = Convert.FromBase64String(encrypted);

            // Byte-wise XOR of the two 32-byte halves gives a 32-byte AES-256 key; PartB must be
            // at least as long as PartA.
            var keyResult = new byte[PartA.Length];
            for (int i = 0; i < keyResult.Length; i++)
                keyResult[i] = (byte)(PartA[i] ^ PartB[i]);

            var ivBytes = new byte[16];
            // Decoded data shorter than 16 bytes makes Array.Copy throw here.
            Array.Copy(encryptedBytes, 0, ivBytes, 0, 16);

            using (var aes = Aes.Create())
            {
                aes.Key = keyResult;
                aes.IV = ivBytes;
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;

                using (var decryptor = aes.CreateDecryptor())
                {
                    // Decrypts only the bytes after the IV; their length must be a multiple of 16
                    // with valid PKCS7 padding, otherwise a CryptographicException is thrown.
                    var plainBytes = decryptor.TransformFinalBlock(encryptedBytes, ivBytes.Length, encryptedBytes.Length - ivBytes.Length);

                    // The rebuilt key is wiped once the plaintext bytes exist.
                    Array.Clear(keyResult, 0, keyResult.Length);

                    return Encoding.UTF8.GetString(plainBytes);
                }
            }
        }
    }
}
