using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

// 런처 데이터 파일(ats, package, nameList, thumbnail)을 AES-256 으로 암호화해 읽고 쓴다.
// 파일 = 16바이트 IV + CBC/PKCS7 암호문. 키는 이 프로젝트의 설정값이다.
public class LibAES256 : Singleton<LibAES256>
{
    const string KEY_TEXT = "Launcher-Data-Key";

    static byte[] Key
    {
        get
        {
            using (SHA256 sha = SHA256.Create())
                return sha.ComputeHash(Encoding.UTF8.GetBytes(KEY_TEXT));
        }
    }

    public string Read(string strPath)
    {
        return ReadText(File.ReadAllBytes(strPath.Replace('\\', '/')));
    }

    public string ReadText(byte[] data)
    {
        using (Aes aes = Aes.Create())
        {
            byte[] iv = new byte[16];
            Array.Copy(data, iv, 16);
            using (ICryptoTransform decryptor = aes.CreateDecryptor(Key, iv))
            {
                byte[] plain = decryptor.TransformFinalBlock(data, 16, data.Length - 16);
                return Encoding.UTF8.GetString(plain);
            }
        }
    }

    public void Write(string strPath, string strText)
    {
        strPath = strPath.Replace('\\', '/');
        using (Aes aes = Aes.Create())
        {
            aes.GenerateIV();
            byte[] plain = Encoding.UTF8.GetBytes(strText);
            using (ICryptoTransform encryptor = aes.CreateEncryptor(Key, aes.IV))
            {
                byte[] cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                Directory.CreateDirectory(Path.GetDirectoryName(strPath));
                using (FileStream stream = File.Create(strPath))
                {
                    stream.Write(aes.IV, 0, aes.IV.Length);
                    stream.Write(cipher, 0, cipher.Length);
                }
            }
        }
    }
}
