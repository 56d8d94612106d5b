/*
 * Builds and reads the account login messages and makes random passwords for guest accounts.
 * Send_Account writes three fixed 64-byte string fields from LoginModel, and Send_AssAccount sends
 * four strings through NetUtils.WriteFloatString. Get_MsgAccount reads the same three 64-byte
 * fields in the order Send_Account writes them.
 */
using UnityEngine;
using System.IO;
using System.Security.Cryptography;

namespace Com.Net
{
    class MsgAccount
    {
        /// <summary>
        /// Alphabet of 62 characters used by Get_RandomString.
        /// </summary>
        private static string normalStrings = "1234567890abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";

        public static void Get_MsgAccount(INetData data)
        {
            MemoryStream stream = data.GetMemoryStream();
            string szAccount = NetUtils.ReadString(stream, 64);
            string szPassword = NetUtils.ReadString(stream, 64);
            string szServerName = NetUtils.ReadString(stream, 64);
        }

        public static void Send_Account()
        {
            MemoryStream stream = new MemoryStream();

            NetUtils.WriteString(stream, LoginModel.Instance.userAccount, 64);
            NetUtils.WriteString(stream, LoginModel.Instance.userAccountPW, 64);
            NetUtils.WriteString(stream, LoginModel.Instance.serverName, 64);

            OutLog.Important("Send Account UserAccout = " + LoginModel.Instance.userAccount + " Server = " + LoginModel.Instance.serverName);

            NetUtils.Send(stream, NetworkDef.MSG_ACCOUNT);
        }

        public static void Send_AssAccount(string szServerName,string szUserName, string szUID, string szExt)
        {
            MemoryStream stream = new MemoryStream();

            NetUtils.WriteFloatString(stream, szServerName);
            NetUtils.WriteFloatString(stream, szUserName);
            NetUtils.WriteFloatString(stream, szUID);
            NetUtils.WriteFloatString(stream, szExt);

            OutLog.Important("Send AssAccount Server = " + szServerName + " Name = " + szUserName + " UID = " + szUID + " ext = " + szExt);

            NetUtils.Send(stream, NetworkDef.MSG_ASS_ACCOUNT);
        }

        /// <summary>
        /// Fills 32 bytes from RNGCryptoServiceProvider and maps each byte to a character by its
        /// remainder modulo 62, always giving a 32-character string; for instance a byte of 70
        /// gives index 8, the character '9'.
        /// </summary>
        public static string Get_RandomString()
        {
            string outString = string.Empty;

            int strPos;

            byte[] randomBytes = new byte[32];
            RNGCryptoServiceProvider r = new RNGCryptoServiceProvider();
            r.GetBytes(randomBytes);

            for (int i = 0; i < 32; ++i)
            {
                strPos = randomBytes[i] % normalStrings.Length;
                outString += normalStrings[strPos];
            }

            return outString;
        }
    }
}
