/*
 * Obscures a string by adding a repeating key's character codes to each character and then
 * Base64-encoding the UTF-8 bytes; Decode reverses the steps in the opposite order. Each method
 * reuses its own static StringBuilder, reset by setting Length to 0 at the start of each call.
 */
using UnityEngine;
using System.Text;


public class Base64Coder : MonoBehaviour {

    private static System.Text.StringBuilder _encodeBuilder = new System.Text.StringBuilder();
    private static System.Text.StringBuilder _decodeBuilder = new System.Text.StringBuilder();
    
    /// <summary>
    /// Encode the specified content and key.
    /// </summary>

    /// <param name="content">Content.</param>

    /// <param name="key">Key.</param>
    
    public static string Encode(string content, string key)
    
    {
        // 用Key对数据进行加密
        _encodeBuilder.Length = 0;
        
        int contentDataChar, keyChar, addChar;
        
        int inputLength = content.Length;
        
        int keyLength = key.Length;
        
        for (int i = 0; i < inputLength; i++)

        {
            contentDataChar = content[i];

            keyChar = key[i % keyLength];

            // The key repeats by index: content "a" (97) with key "b" (98) gives char 195. A sum
            // above 0xFFFF wraps when cast to char, and an empty key with non-empty content makes
            // i % keyLength throw DivideByZeroException.
            addChar = contentDataChar + keyChar;

            _encodeBuilder.Append((char)addChar);
        }

        string tmp = _encodeBuilder.ToString();
        
        string result = string.Empty;
        
        // 进行BASE64编码

        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(tmp);
        
        // If the Base64 conversion throws, the keyed text is returned without encoding.
        try
        {
            result = System.Convert.ToBase64String(bytes);
        }
        
        catch
        {
            result = tmp;
        }
        
        
        return result;
    }
    
    /// <summary>
    
    /// Decode the specified content and key.
    
    /// </summary>

    /// <param name="content">Content.</param>

    /// <param name="key">Key.</param>
    
    public static string Decode(string content, string key)

    {
        string input = content;
        
        string output = string.Empty;
        
        // FromBase64String runs outside the try, so input that is not Base64 throws
        // FormatException to the caller; only UTF-8 decoding falls back to the raw input.
        byte[] bytes = System.Convert.FromBase64String(input);
        try
        {
            output = System.Text.Encoding.UTF8.GetString(bytes);
        }

        catch
        {
            output = input;
        }
        
        _decodeBuilder.Length = 0;
        
        int contentDataChar, keyChar, addChar;
        
        int inputLength2 = output.Length;
        
        int keyLength2 = key.Length;
        
        for (int i = 0; i < inputLength2; i++)

        {
            contentDataChar = output[i];

            keyChar = key[i % keyLength2];

            // Subtracting the same key character restores the original, so 195 - 98 = 97 gives
            // "a". The key must be the one used in Encode, since characters are matched by
            // position.
            addChar = (contentDataChar - keyChar);

            _decodeBuilder.Append((char)addChar);
        }
        
        return _decodeBuilder.ToString();
    }
}
