// Stand-in for the IoT host (GWDataCenter): the live equipment, the host's log and its DES helpers.
using System.Security.Cryptography;
using System.Text;

namespace GWDataCenter
{
    /// <summary>
    /// The host's process-wide state, as far as the north parts read it.
    /// </summary>
    public static class DataCenter
    {
        /// <summary>
        /// Live equipment by equipment number; the host fills it.
        /// </summary>
        public static Dictionary<int, EquipItem> EquipItemDict { get; } = new Dictionary<int, EquipItem>();

        /// <summary>
        /// Null for an equipment number the host does not hold.
        /// </summary>
        public static EquipItem GetEquipItem(int iEquipno)
        {
            return EquipItemDict.TryGetValue(iEquipno, out EquipItem item) ? item : null;
        }

        /// <summary>
        /// The host's log is its console here.
        /// </summary>
        public static void Write2Log(string text)
        {
            Console.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {text}");
        }

        public static string GeneratDESKey() => "GWDESKEY";

        public static string GeneratMD5Key() => "GWMD5KEY";

        /// <summary>
        /// DES (CBC, PKCS7) with the first eight bytes of the key as key and IV; Base64 out.
        /// </summary>
        public static string DESEncrypt(string text, string key)
        {
            using DES des = CreateDes(key);
            byte[] plain = Encoding.UTF8.GetBytes(text);
            return Convert.ToBase64String(des.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length));
        }

        /// <summary>
        /// "" for text that this key cannot decrypt.
        /// </summary>
        public static string DESDecrypt(string text, string key)
        {
            try
            {
                using DES des = CreateDes(key);
                byte[] cipher = Convert.FromBase64String(text);
                return Encoding.UTF8.GetString(des.CreateDecryptor().TransformFinalBlock(cipher, 0, cipher.Length));
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// The MD5-keyed form: DES with the first eight hex digits of the key's MD5 hash.
        /// </summary>
        public static string MD5Decrypt(string text, string key)
        {
            return DESDecrypt(text, Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(key))).Substring(0, 8));
        }

        private static DES CreateDes(string key)
        {
            byte[] keyBytes = Encoding.ASCII.GetBytes(key.PadRight(8).Substring(0, 8));
            DES des = DES.Create();
            des.Key = keyBytes;
            des.IV = keyBytes;
            return des;
        }
    }
}
