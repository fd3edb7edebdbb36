/*
 * Reads and writes INI values on the file in the static iniPath through the Win32 profile-string
 * API, so iniPath must be set before either call. Strings go in as UTF-8 byte arrays, which lets
 * non-ASCII text pass through the ANSI entry points unchanged.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace RennoDor
{
    class NewIniFile
    {
        public static string iniPath;

        [DllImport("kernel32")]
        public static extern bool WritePrivateProfileString(byte[] section, byte[] key, byte[] val, string filePath);
        [DllImport("kernel32")]
        public static extern int GetPrivateProfileString(byte[] section, byte[] key, byte[] def, byte[] retVal, int size, string filePath);

        /// <summary>
        /// Appends "\0" because the API reads each array as a terminated C string; null stays null.
        /// </summary>
        private static byte[] getBytes(string s, string encodingName)
        {
            if (s != null)
                return System.Text.Encoding.GetEncoding(encodingName).GetBytes(s + "\0");
            else
                return null;
        }

        public static string ReadString(string section, string key)
        {
            int size = 1024;
            string encoding = "utf-8";
            string def = "";

            //ini path, [aa]bb=111    section=aa  key=bb

            byte[] retVal = new byte[size];
            // The return value counts the bytes copied without the terminator, so only that part
            // of the 1024-byte buffer is decoded.
            int bytesCount = GetPrivateProfileString(getBytes(section, encoding), getBytes(key, encoding), getBytes(def, encoding), retVal, size, iniPath);

            return System.Text.Encoding.GetEncoding(encoding).GetString(retVal, 0, bytesCount).Trim();
        }

        public static bool WriteString(string section, string key, string value)
        {
            string encoding = "utf-8";

            return WritePrivateProfileString(getBytes(section, encoding), getBytes(key, encoding), getBytes(value, encoding), iniPath);
        }


    }
}
