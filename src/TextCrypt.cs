using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// 저장 파일 난독화 (AES-256, CBC, PKCS7). 암호문은 Base64 문자열.
/// 키와 IV 는 앱 고정값이라 같은 빌드가 쓴 파일을 다시 읽을 수 있다.
/// </summary>
public class TextCrypt
{
    // 32 byte key (AES-256) / 16 byte IV
    private static readonly byte[] m_key = Encoding.UTF8.GetBytes("HexaBlockPuzzle#SaveData!2017kr#");
    private static readonly byte[] m_iv = Encoding.UTF8.GetBytes("HexaPuzzleIV#16!");

    public static string AESEncrypt256(string plain_text)
    {
        if (plain_text == null)
        {
            plain_text = string.Empty;
        }

        using (Aes aes = CreateAes())
        using (ICryptoTransform encryptor = aes.CreateEncryptor())
        {
            byte[] plain_bytes = Encoding.UTF8.GetBytes(plain_text);
            byte[] cipher_bytes = encryptor.TransformFinalBlock(plain_bytes, 0, plain_bytes.Length);
            return Convert.ToBase64String(cipher_bytes);
        }
    }

    /// <summary>
    /// 빈 문자열(처음 만들어진 빈 파일)은 빈 문자열로 돌려준다
    /// </summary>
    public static string AESDecrypt256(string cipher_text)
    {
        if (string.IsNullOrWhiteSpace(cipher_text))
        {
            return string.Empty;
        }

        using (Aes aes = CreateAes())
        using (ICryptoTransform decryptor = aes.CreateDecryptor())
        {
            byte[] cipher_bytes = Convert.FromBase64String(cipher_text.Trim());
            byte[] plain_bytes = decryptor.TransformFinalBlock(cipher_bytes, 0, cipher_bytes.Length);
            return Encoding.UTF8.GetString(plain_bytes);
        }
    }

    private static Aes CreateAes()
    {
        Aes aes = Aes.Create();
        aes.KeySize = 256;
        aes.BlockSize = 128;
        aes.Mode = CipherMode.CBC;
        aes.Padding = PaddingMode.PKCS7;
        aes.Key = m_key;
        aes.IV = m_iv;
        return aes;
    }
}
