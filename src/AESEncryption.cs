/*
 * Encrypts a string with AES-256 in CBC mode and returns it as Base64. The fixed passphrase is
 * hashed with SHA-256, that 32-byte hash is stretched with PBKDF2 into both key and IV, and the
 * input is written through a CryptoStream into memory.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security;
using System.Text;

public class AESEncryption
{

    public static string EncryptText(string input)
    {

        // Get the bytes of the string
        byte[] bytesToBeEncrypted = Encoding.UTF8.GetBytes(input);
        byte[] passwordBytes = Encoding.UTF8.GetBytes("ENCRYPTION_KEY_PLACEHOLDER");

        // Hash the password with SHA256
        passwordBytes = SHA256.Create().ComputeHash(passwordBytes);

        byte[] bytesEncrypted = AES_Encrypt(bytesToBeEncrypted, passwordBytes);

        string result = Convert.ToBase64String(bytesEncrypted);

        return result;
    }

    public static byte[] AES_Encrypt(byte[] bytesToBeEncrypted, byte[] passwordBytes)
    {
        byte[] encryptedBytes = null;

        // The salt bytes must be at least 8 bytes.
        byte[] saltBytes = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 };

        using (MemoryStream ms = new MemoryStream())
        {
            using (RijndaelManaged AES = new RijndaelManaged
            {
                KeySize = 256,
                BlockSize = 128,
                Mode = CipherMode.CBC
            })
            {
                var rfc2898DeriveBytes = new Rfc2898DeriveBytes(passwordBytes, saltBytes, 1000);
                // Successive GetBytes calls continue one PBKDF2 output stream, so the key is its
                // first 32 bytes (256/8) and the IV is the next 16 bytes (128/8).
                AES.Key = rfc2898DeriveBytes.GetBytes(AES.KeySize / 8);
                AES.IV = rfc2898DeriveBytes.GetBytes(AES.BlockSize / 8);

                using (var cs = new CryptoStream(ms, AES.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    cs.Write(bytesToBeEncrypted, 0, bytesToBeEncrypted.Length);
                    // Closing flushes the final padded block before ToArray reads the buffer. With
                    // the default PKCS7 padding, a 2-byte input yields 16 bytes, or 24 Base64
                    // characters.
                    cs.Close();
                }
                encryptedBytes = ms.ToArray();
            }
        }

        return encryptedBytes;
    }
}
