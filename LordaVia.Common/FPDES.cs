/*
 * Encrypts UTF-8 text into a file with DES and decrypts such a file back to text. Both directions
 * build the cipher through Create from the same key string, so decryption needs the key that was
 * used for encryption.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace LordaVia.Common
{
    /// <summary>
    /// DES加密文件类，密钥和向量取自密钥文本的前8个字节
    /// </summary>
    public class FPDES
    {
        /// <summary>
        /// 加密文本并保存到文件
        /// </summary>
        public static void EncryptFile(string path, string text, string key)
        {
            using (var des = Create(key))
            using (var transform = des.CreateEncryptor())
            {
                byte[] data = Encoding.UTF8.GetBytes(text);
                // TransformFinalBlock pads the last block with the provider's default padding and
                // returns the whole ciphertext, which replaces any existing file.
                File.WriteAllBytes(path, transform.TransformFinalBlock(data, 0, data.Length));
            }
        }

        /// <summary>
        /// 读取文件并解密为文本
        /// </summary>
        public static string DecryptFile(string path, string key)
        {
            using (var des = Create(key))
            using (var transform = des.CreateDecryptor())
            {
                byte[] data = File.ReadAllBytes(path);
                // A key that differs in its first 8 bytes normally fails the padding check here
                // and throws CryptographicException instead of returning text.
                return Encoding.UTF8.GetString(transform.TransformFinalBlock(data, 0, data.Length));
            }
        }

        private static DES Create(string key)
        {
            // Only the first 8 UTF-8 bytes of the key are used, and shorter keys leave the
            // remaining bytes zero, so keys that share their first 8 bytes give the same cipher.
            byte[] keybytes = new byte[8];
            byte[] textbytes = Encoding.UTF8.GetBytes(key);
            System.Array.Copy(textbytes, keybytes, System.Math.Min(8, textbytes.Length));
            DES des = DES.Create();
            des.Key = keybytes;
            // The IV is the same byte array as the key, so a given text and key always produce the
            // same file bytes.
            des.IV = keybytes;
            return des;
        }
    }
}
