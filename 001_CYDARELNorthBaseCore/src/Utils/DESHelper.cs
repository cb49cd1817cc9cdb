/*
 * Wraps DataCenter's DES routines with the key from GeneratDESKey and turns any exception into an
 * empty string. When the DES result is null or empty, Decrypt falls back to DataCenter.MD5Decrypt
 * with its own key, so text from either scheme can be read.
 */
using GWDataCenter;

namespace CYDAREL.North.BaseCore.Utils;

/// <summary>
/// DES加解密辅助类
/// </summary>
public class DESHelper
{
    /// <summary>
    /// 加密
    /// </summary>
    /// <param name="pToEncrypt"></param>
    /// <returns></returns>
    public static string Encrypt(string pToEncrypt)
    {
        try
        {
            return DataCenter.DESEncrypt(pToEncrypt, DataCenter.GeneratDESKey());
        }
        catch
        {
            return string.Empty;
        }
    }
    /// <summary>
    /// 解密
    /// </summary>
    /// <param name="pToDecrypt"></param>
    /// <returns></returns>
    public static string Decrypt(string pToDecrypt)
    {
        try
        {
            var desString = DataCenter.DESDecrypt(pToDecrypt, DataCenter.GeneratDESKey());
            if (string.IsNullOrEmpty(desString))
                desString = DataCenter.MD5Decrypt(pToDecrypt, DataCenter.GeneratMD5Key());
            return desString;
        }
        catch
        {
            return string.Empty;
        }
    }
}
