/*
 * Encrypts and decrypts strings with DES, using the provider's default CBC mode and padding. The
 * two methods pairs are independent of each other. The static EncryptDES and DecryptDES take only
 * a key string, use its first 8 characters as UTF-8 key bytes with the class's fixed IV, and
 * exchange Base64 text. If anything fails, they return the input unchanged. The instance
 * DESEncrypt and DESDecrypt take the key and IV as ASCII strings, and they let exceptions
 * propagate. Encryption adds a line terminator, and decryption reads back one line.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Security.Cryptography;

namespace RennoDor   {
	public class DESHelper     {
		/// <summary>
		/// The static pair uses this as the IV. Its UTF-8 encoding must be exactly 8 bytes, the DES
		/// block size, or creating the transform fails.
		/// </summary>
		static string ivKey = "CHANGEME";
		/// <summary>
		                                 /// 加密数据 将明文字符转成密文
		                                 /// </summary>
		                                 /// <param name="encryptString">原字符</param>
		                                 /// <param name="encryptKey">密钥</param>
		                                 /// <returns></returns>
		public static string EncryptDES(string encryptString, string encryptKey) {
			// Only the first 8 characters of encryptKey are used. A shorter key makes Substring
			// throw. A key whose 8 characters encode to more than 8 UTF-8 bytes is rejected by
			// DES. Both cases land in the catch.
			try {
				//密钥      
				byte[] rgbKey = System.Text.Encoding.UTF8.GetBytes(encryptKey.Substring(0, 8));
				//偏移量
				byte[] rgbIV = Encoding.UTF8.GetBytes(ivKey);
				byte[] inputByteArray = Encoding.UTF8.GetBytes(encryptString);
				DESCryptoServiceProvider dCSP = new DESCryptoServiceProvider();
				MemoryStream mStream = new MemoryStream();
				CryptoStream cStream = new CryptoStream(mStream, dCSP.CreateEncryptor(rgbKey, rgbIV), CryptoStreamMode.Write);
				cStream.Write(inputByteArray, 0, inputByteArray.Length);
				// FlushFinalBlock writes the padded last block; without it the trailing bytes
				// would be missing from mStream.
				cStream.FlushFinalBlock();
				return Convert.ToBase64String(mStream.ToArray());
			}
			catch {
				// On any failure the plaintext itself is returned, so the result is not guaranteed
				// to be ciphertext.
				return encryptString;
			}
		}

		/// <summary>
		      /// 解密数据 将密文转成明文
		      /// </summary>
		      /// <param name="decryptString">原字符</param>
		      /// <param name="decryptKey">密钥</param>
		      /// <returns></returns>
		public static string DecryptDES(string decryptString, string decryptKey) {
			try {
				//密钥      
				byte[] rgbKey = Encoding.UTF8.GetBytes(decryptKey.Substring(0, 8));
				//偏移量
				byte[] rgbIV = Encoding.UTF8.GetBytes(ivKey);
				byte[] inputByteArray = Convert.FromBase64String(decryptString);
				DESCryptoServiceProvider DCSP = new DESCryptoServiceProvider();
				MemoryStream mStream = new MemoryStream();
				CryptoStream cStream = new CryptoStream(mStream, DCSP.CreateDecryptor(rgbKey, rgbIV), CryptoStreamMode.Write);
				cStream.Write(inputByteArray, 0, inputByteArray.Length);
				cStream.FlushFinalBlock();
				return Encoding.UTF8.GetString(mStream.ToArray());
			}
			catch {
				// Non-Base64 input or a wrong key, which usually fails the padding check, brings
				// the original string back unchanged.
				return decryptString;
			}
		}

		/// <summary>
		       /// DES加密算法
		       /// </summary>
		       /// <param name="strPlain">明文</param>
		       /// <returns>密文</returns>
		public string DESEncrypt(string strPlain, string strDESKey, string strDESIV) {
			//把字符串放到byte数组中
			byte[] bykey = System.Text.Encoding.ASCII.GetBytes(strDESKey);
			// ASCII gives one byte per character, so both strings must be 8 characters long;
			// non-ASCII characters become '?'.
			byte[] byIV = System.Text.Encoding.ASCII.GetBytes(strDESIV);

			//建立加密对象的密钥和偏移量    
			DESCryptoServiceProvider des = new DESCryptoServiceProvider();
			MemoryStream ms = new MemoryStream();

			CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(bykey, byIV), CryptoStreamMode.Write);
			StreamWriter sw = new StreamWriter(cs);
			// WriteLine appends a line terminator to the plaintext before encryption; DESDecrypt's
			// ReadLine removes it again.
			sw.WriteLine(strPlain);
			// Closing the writer flushes it and closes cs, which writes the final padded block;
			// ms.ToArray still works after the stream is closed.
			sw.Close();
			cs.Close();
			byte[] buffer = ms.ToArray();
			ms.Close();
			return Convert.ToBase64String(buffer); ;
		}

		/// <summary>
		      /// DES解密算法
		      /// </summary>
		      /// <param name="strCipher">密文</param>
		      /// <returns>明文</returns>
		public string DESDecrypt(string strCipher, string strDESKey, string strDESIV) {

			byte[] bykey = System.Text.Encoding.ASCII.GetBytes(strDESKey);
			byte[] byIV = System.Text.Encoding.ASCII.GetBytes(strDESIV);

			byte[] byEnc = Convert.FromBase64String(strCipher);

			DESCryptoServiceProvider des = new DESCryptoServiceProvider();
			MemoryStream ms = new MemoryStream(byEnc);
			CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(bykey, byIV), CryptoStreamMode.Read);
			StreamReader sr = new StreamReader(cs);
			// Only the first line is returned, so a plaintext containing a line break loses
			// everything after it.
			string strResult = sr.ReadLine();
			sr.Close();
			cs.Close();
			ms.Close();
			return strResult;
		}
	}
}
