using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace SeldaTra
{
    /// <summary>
    /// TripleDES for chat message bodies and the older config fields (text in, Base64 out), and
    /// for whole config files, which are written as Base64 text. Files and fields that use no
    /// explicit key take the product key from Helper.GetCryptoKey/GetCryptoIV.
    /// </summary>
    public static class Crypto
    {
        public static string TripleDESEncrypt(string pstrPlainText, byte[] pbytKey, byte[] pbytIV)
        {
            if (pstrPlainText == null)
            {
                return null;
            }
            return Convert.ToBase64String(Transform(Encoding.UTF8.GetBytes(pstrPlainText), pbytKey, pbytIV, true));
        }

        public static string TripleDESDecrypt(string pstrCipherText, byte[] pbytKey, byte[] pbytIV)
        {
            if (string.IsNullOrEmpty(pstrCipherText))
            {
                return pstrCipherText;
            }
            return Encoding.UTF8.GetString(Transform(Convert.FromBase64String(pstrCipherText), pbytKey, pbytIV, false));
        }

        /// <summary>
        /// Encrypts the whole content of the stream (from its start) and gives it as Base64 text.
        /// </summary>
        public static string TripleDESEncryptFile(MemoryStream pobjStream)
        {
            return Convert.ToBase64String(Transform(pobjStream.ToArray(), Helper.GetCryptoKey(), Helper.GetCryptoIV(), true));
        }

        /// <summary>
        /// Reads the Base64 text written by TripleDESEncryptFile and gives back the plain text.
        /// </summary>
        public static string TripleDESDecrypt(FileStream pobjStream)
        {
            StreamReader reader = new StreamReader(pobjStream);
            string cipherText = reader.ReadToEnd();
            return Encoding.UTF8.GetString(Transform(Convert.FromBase64String(cipherText.Trim()), Helper.GetCryptoKey(), Helper.GetCryptoIV(), false));
        }

        private static byte[] Transform(byte[] pbytData, byte[] pbytKey, byte[] pbytIV, bool pblnEncrypt)
        {
            using (TripleDES tripleDES = TripleDES.Create())
            {
                tripleDES.Mode = CipherMode.CBC;
                tripleDES.Padding = PaddingMode.PKCS7;
                using (ICryptoTransform transform = pblnEncrypt ? tripleDES.CreateEncryptor(pbytKey, pbytIV) : tripleDES.CreateDecryptor(pbytKey, pbytIV))
                {
                    return transform.TransformFinalBlock(pbytData, 0, pbytData.Length);
                }
            }
        }
    }

    /// <summary>
    /// AES-256 for the protected fields of the per-user Document. Each value gets a fresh IV,
    /// stored in front of the cipher text; the result is Base64 text.
    /// </summary>
    public static class AESCrypto
    {
        public static string Encrypt(string pstrPlainText, byte[] pbytKey)
        {
            if (pstrPlainText == null)
            {
                return null;
            }
            using (Aes aes = Aes.Create())
            {
                aes.Key = pbytKey;
                aes.GenerateIV();
                byte[] plain = Encoding.UTF8.GetBytes(pstrPlainText);
                using (ICryptoTransform encryptor = aes.CreateEncryptor())
                {
                    byte[] cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                    byte[] output = new byte[aes.IV.Length + cipher.Length];
                    Buffer.BlockCopy(aes.IV, 0, output, 0, aes.IV.Length);
                    Buffer.BlockCopy(cipher, 0, output, aes.IV.Length, cipher.Length);
                    return Convert.ToBase64String(output);
                }
            }
        }

        public static string Decrypt(string pstrCipherText, byte[] pbytKey)
        {
            if (string.IsNullOrEmpty(pstrCipherText))
            {
                return pstrCipherText;
            }
            byte[] input = Convert.FromBase64String(pstrCipherText);
            using (Aes aes = Aes.Create())
            {
                aes.Key = pbytKey;
                byte[] iv = new byte[aes.BlockSize / 8];
                Buffer.BlockCopy(input, 0, iv, 0, iv.Length);
                aes.IV = iv;
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                {
                    byte[] plain = decryptor.TransformFinalBlock(input, iv.Length, input.Length - iv.Length);
                    return Encoding.UTF8.GetString(plain);
                }
            }
        }
    }
}
