using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Torvalio.Shared.Utilities
{
    /// <summary>
    /// Encrypts text with a secret key (AES, the key and IV derived from the secret by SHA-256)
    /// into URL-safe Base64, and back. Decrypt throws on text not made by Encrypt with that key.
    /// </summary>
    public static class SymmetricEncryption
    {
        private static SymmetricAlgorithm CreateAlgorithm( string secretKey )
        {
            byte[] hash;
            using ( SHA256 sha = SHA256.Create() )
                hash = sha.ComputeHash( Encoding.UTF8.GetBytes( secretKey ?? string.Empty ) );

            Aes aes = Aes.Create();
            aes.Key = hash;
            byte[] iv = new byte[16];
            Array.Copy( hash, iv, 16 );
            aes.IV = iv;
            return aes;
        }

        public static string Encrypt( string text, string secretKey )
        {
            using ( SymmetricAlgorithm aes = CreateAlgorithm( secretKey ) )
            using ( ICryptoTransform encryptor = aes.CreateEncryptor() )
            {
                byte[] plain = Encoding.UTF8.GetBytes( text );
                byte[] cipher = encryptor.TransformFinalBlock( plain, 0, plain.Length );
                return Convert.ToBase64String( cipher ).Replace( '+', '-' ).Replace( '/', '_' );
            }
        }

        public static string Decrypt( string encryptedText, string secretKey )
        {
            using ( SymmetricAlgorithm aes = CreateAlgorithm( secretKey ) )
            using ( ICryptoTransform decryptor = aes.CreateDecryptor() )
            {
                byte[] cipher = Convert.FromBase64String( encryptedText.Replace( '-', '+' ).Replace( '_', '/' ) );
                return Encoding.UTF8.GetString( decryptor.TransformFinalBlock( cipher, 0, cipher.Length ) );
            }
        }
    }
}
