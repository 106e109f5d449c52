using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace WeldaRex.util.crypto
{
    /// <summary>
    /// AES-256-CBC with PKCS7 padding for the library's zipped packages. A random IV is
    /// written before the cipher text. The key is this build's own.
    /// </summary>
    public class AesCrypto
    {
        private static readonly byte[] KEY = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes("WeldaRex.util.crypto.AesCrypto package key"));

        public static byte[] AesEncryptBytes(byte[] data)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = KEY;
                aes.GenerateIV();
                MemoryStream ms = new MemoryStream();
                ms.Write(aes.IV, 0, aes.IV.Length);
                using (CryptoStream cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    cs.Write(data, 0, data.Length);
                }
                return ms.ToArray();
            }
        }

        public static byte[] AesDecryptBytes(byte[] data)
        {
            // Not IV plus whole blocks: refused as .NET refuses it (Mono would throw ArgumentException).
            if (data.Length < 32 || data.Length % 16 != 0)
            {
                throw new CryptographicException("not AES data");
            }
            using (Aes aes = Aes.Create())
            {
                aes.Key = KEY;
                byte[] iv = new byte[16];
                Array.Copy(data, iv, 16);
                aes.IV = iv;
                using (ICryptoTransform dec = aes.CreateDecryptor())
                {
                    return dec.TransformFinalBlock(data, 16, data.Length - 16);
                }
            }
        }
    }
}
