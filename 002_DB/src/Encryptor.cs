/*
 * Decides for each LoaderInfo whether its bodies go through AES, and converts them to match.
 * LoaderEncode serializes PostData to JSON bytes, and LoaderDecode turns ResData back into a
 * string. Open and Close bracket the shared AesCoder state and set IsOpen, which NeedEncrypt
 * checks before any type rule.
 */
using System;

/// <summary>
/// AES 逆算編碼器
/// </summary>
/// <remarks>
/// 請參考
/// <see>
///     <cref>http://msdn.microsoft.com/ja-jp/library/system.security.cryptography.aesmanaged(VS.80).aspx</cref>
/// </see>
/// </remarks>
public static class Encryptor
{
    public static bool IsOpen = false;
    public static void Open(string key)
    {
        IsOpen = true;
        AesCoder.Initialize();
    }

    public static void Close()
    {
        AesCoder.Finalize();
        IsOpen = false;
    }

    public static bool NeedEncrypt(LoaderInfo info)
    {
        if (info == null)
        {
            return false;
        }

        if (!IsOpen)
        {
            return false;
        }

        // While open, encryption applies to the literal type 2, to HTTP, or to any info marked
        // ForceEncrypt.
        if (info.Type == 2
            || info.Type == LoaderInfo.HTTP)
        {
            return true;
        }
        if (info.ForceEncrypt)
        {
            return true;
        }

        return false;
    }


    public static byte[] LoaderEncode(LoaderInfo info)
    {
        if (info == null)
        {
            return null;
        }

        byte[] data = null;
        string json = Utils.Object2Json(info.PostData);

        // LoaderHttp makes the same NeedEncrypt test to choose EncryptHeaders, so the request body
        // and its headers agree.
        if (NeedEncrypt(info))
        {
            data = AesCoder.Encode(json);
        }
        else
        {
            data = Utils.Json2ByteArray(json);
        }

        return data;
    }

    public static string LoaderDecode(LoaderInfo info)
    {
        if (info == null)
        {
            return null;
        }

        string json = null;
        var data = info.ResData;

        // Must decide as LoaderEncode did for this info; otherwise AES bytes are read as plain
        // text, or plain bytes are fed to the AES decryptor.
        if (NeedEncrypt(info))
        {
            json = AesCoder.Decode(data);
        }
        else
        {
            json = Utils.ByteArray2String(data);
        }

        return json;
    }


}
