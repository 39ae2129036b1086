/*
 * Holds one shared AES-128 transform pair (CBC mode, PKCS7 padding) and uses it to turn strings
 * into ciphertext bytes and back. Initialize must run before Encode or Decode, because both read
 * the static encryptor and decryptor it builds. Finalize drops both transforms and clears the
 * algorithm object, after which Initialize is needed again. The key and IV come from hex strings
 * that ConvertHex2Byte parses two characters per byte.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using UnityEngine;

/// <summary>
/// AES 逆算編碼器
/// </summary>
/// <remarks>
/// 請參考
/// <see>
///     <cref>http://msdn.microsoft.com/ja-jp/library/system.security.cryptography.aesmanaged(VS.80).aspx</cref>
/// </see>
/// </remarks>
public class AesCoder
{
    /// <summary>
    /// The shared algorithm instance; it is null until Initialize runs and null again after
    /// Finalize.
    /// </summary>
    private static Aes _aes = null;

    /// <summary>
    /// 暗号化用キー
    /// </summary>
    private static ICryptoTransform _encryptor = null;

    /// <summary>
    /// 復号化用キー
    /// </summary>
    private static ICryptoTransform _decryptor = null;


    /// <summary>
    /// Reads two hex digits starting at offset as the high and low nibble, so "3F" gives 3&lt;&lt;4
    /// | 15 = 63. A non-hex character makes Convert.ToInt32 throw FormatException, and an offset at
    /// the last character throws IndexOutOfRangeException.
    /// </summary>
    public static byte ConvertHex2Byte(string code, int offset)
    {
        int a = System.Convert.ToInt32(code[offset].ToString(), 16);
        int b = System.Convert.ToInt32(code[offset+1].ToString(), 16);
        return (byte)((a<<4) | b);
    }



    public static void Initialize()
    {
        string keyString = "REPLACE_WITH_32_HEX_CHAR_AES_KEY";
        string ivString =  "REPLACE_WITH_32_HEX_CHAR_AES_IV_";

        byte[] key = new byte[16];
        byte[] iv = new byte[16];
        // Walks the key string two characters at a time, so a 32-character string fills all 16
        // bytes. The IV string is read at the same offsets, so it must be at least as long as the
        // key string.
        for (int i=0; i < keyString.Length; i+= 2)
        {
            key[i/2] = ConvertHex2Byte(keyString, i);
            iv[i/2] = ConvertHex2Byte(ivString, i);
        }

        _aes = Aes.Create();

        // Falls back to AesManaged when Aes.Create yields null; if that also fails, the exception
        // below stops initialization.
        if (_aes == null)
        {
            _aes = new AesManaged();
        }

        if (_aes == null)
        {
            throw new Exception("[Encryptor]Aes Create Fail.");
        }

        _aes.KeySize = 128;
        _aes.BlockSize = 128;
        _aes.Key = key;
        _aes.IV = iv;
        _aes.Padding = PaddingMode.PKCS7;	//AES 標準パディング
        _aes.Mode = CipherMode.CBC;		//デフォルト CBC なので明示的に指定

        // Both transforms are built once from the settings above and shared by every Encode and
        // Decode call, so the settings must be applied before this point.
        _encryptor = _aes.CreateEncryptor();
        _decryptor = _aes.CreateDecryptor();
    }

    public static void Finalize()
    {
        _encryptor = null;
        _decryptor = null;

        if (_aes != null)
        {
            _aes.Clear();
            _aes = null;
        }
    }

    /// <summary>
    /// 暗号化
    /// </summary>
    /// <param name="plainText">暗号化したい文字列</param>
    /// <returns>暗号化した配列</returns>
    public static byte[] Encode(string plainText)
    {
        // An empty string is rejected with the same ArgumentNullException as null.
        if (plainText == null || plainText.Length <= 0)
        {
            throw new ArgumentNullException("plainText");
        }

        byte[] encrypted = null;

        using (var ms = new MemoryStream())
        {
            using (var cs = new CryptoStream(ms, _encryptor, CryptoStreamMode.Write))
            {
                // Disposing the writer flushes it and closes the CryptoStream, which writes the
                // final padded block. That is why ms.ToArray is read only after this block.
                using (var sw = new StreamWriter(cs))
                {
                    sw.Write(plainText);
                }

                encrypted = ms.ToArray();
            }
        }

        return encrypted;
    }

    /// <summary>
    /// 復号化
    /// </summary>
    /// <param name="cipherText">復号化したい配列</param>
    /// <returns>復号化した文字列</returns>
    public static string Decode(byte[] cipherText)
    {
        if (cipherText == null || cipherText.Length <= 0)
        {
            throw new ArgumentNullException("cipherText");
        }

        string plainText = null;

        using (var ms = new MemoryStream(cipherText))
        {
            using (var cs = new CryptoStream(ms, _decryptor, CryptoStreamMode.Read))
            {
                using (var sr = new StreamReader(cs))
                {
                    // Reads UTF-8 by default, matching the StreamWriter in Encode; a final block
                    // that does not unpad under PKCS7 throws CryptographicException.
                    plainText = sr.ReadToEnd();
                }
            }
        }

        return plainText;
    }
}
