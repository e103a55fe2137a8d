/*
 * Encrypts and decrypts strings with AES-256 in CBC mode and PKCS7 padding, using a key and IV set
 * in code. Encrypt turns text into UTF-8 bytes, runs them through AES_Encrypt and returns Base64.
 * Decrypt reverses this from Base64 text, and DecryptFromFile reverses it from raw bytes on disk.
 * getString and getBytes pack a byte array into a string and back, apart from the cipher.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;

public  class AESCryptography
{
	private static byte[] AES_Encrypt(byte[] bytesToBeEncrypted)
	{
		byte[] encryptedBytes = null;
		using (MemoryStream ms = new MemoryStream())
		{
			using (RijndaelManaged AES = new RijndaelManaged())
			{
				AES.KeySize = 256;
				AES.BlockSize = 128;
				// The key string must encode to exactly 32 UTF-8 bytes to fit KeySize 256.
				// AES_Decrypt sets the same key and IV, and changing either in one place stops
				// existing ciphertext from decrypting.
				AES.Key = Encoding.UTF8.GetBytes("REPLACE_WITH_32_BYTE_SECRET_KEY!");
				AES.Mode = CipherMode.CBC;
				AES.Padding = PaddingMode.PKCS7;
				AES.IV = new byte[16];
				using (var cs = new CryptoStream(ms, AES.CreateEncryptor(), CryptoStreamMode.Write))
				{
					cs.Write(bytesToBeEncrypted, 0, bytesToBeEncrypted.Length);
					// PKCS7 always adds padding, so 5 input bytes give 16 output bytes and 16 give
					// 32.
					cs.FlushFinalBlock();
					cs.Close();
				}
				encryptedBytes = ms.ToArray();
			}
		}
		return encryptedBytes;
	}
	private static byte[] AES_Decrypt(byte[] bytesToBeDecrypted)
	{
		byte[] decryptedBytes = null;
		byte[] outputBuffer = new byte[16];
		using (MemoryStream ms = new MemoryStream())
		{
			using (RijndaelManaged AES = new RijndaelManaged())
			{
				AES.KeySize = 256;
				AES.BlockSize = 128;
				AES.Key = Encoding.UTF8.GetBytes("REPLACE_WITH_32_BYTE_SECRET_KEY!");
				AES.Mode = CipherMode.CBC;
				AES.Padding = PaddingMode.PKCS7;
				AES.IV = outputBuffer;
				using (var cs = new CryptoStream(ms, AES.CreateDecryptor(), CryptoStreamMode.Write))
				{
					cs.Write(bytesToBeDecrypted, 0, bytesToBeDecrypted.Length);
					cs.FlushFinalBlock();
					cs.Close();
				}

				decryptedBytes = ms.ToArray();
			}
		}
		return decryptedBytes;
	}
	public static string DecryptFromFile(string path)
	{
		byte[] bytesToBeDecrypted = File.ReadAllBytes(path);

		byte[] bytesDecrypted = AES_Decrypt(bytesToBeDecrypted);
		string decrytedString = Encoding.UTF8.GetString(bytesDecrypted);

		return decrytedString;
	}

	public static string Decrypt(string input)
	{
		try {
			byte[] bytesToBeDecrypted = Convert.FromBase64String(input);
			byte[] bytesDecrypted = AES_Decrypt(bytesToBeDecrypted);
			string decrytedString = Encoding.UTF8.GetString(bytesDecrypted);

			return decrytedString;
		} catch (Exception) {
			return input;
		}
	}

	public static string Encrypt(string input)
	{
		byte[] bytesToBeEncrypted = Encoding.UTF8.GetBytes(input);

		byte[] bytesEncrypted = AES_Encrypt(bytesToBeEncrypted);
		string encrytedString = Convert.ToBase64String(bytesEncrypted);

		return encrytedString;
	}

	public static string getString(byte[] bytes)
	{
		// Add a leading '0' or '1' to the string to record whether
		// the byte count is even or odd
		bool even = ((bytes.Length % 2) == 0);
		// Buffer.BlockCopy counts in bytes, so offset 2 puts the data from char 1, after the flag.
		// For example, 5 bytes give 2 + 2 = 4 chars, and the last char holds one byte and a zero.
		char[] chars = new char[((bytes.Length / 2) + (even ? 1 : 2))];
		chars[0] = (even ? '0' : '1');

		Buffer.BlockCopy(bytes, 0, chars, 2, bytes.Length);
		return new string(chars);
	}

	public static byte[] getBytes(string str)
	{
		bool even = (str[0] == '0');
		// The flag trims the padding byte: 4 chars with flag '1' give 3 * 2 - 1 = 5 bytes.
		byte[] bytes = new byte[((str.Length - 1) * 2) + (even ? 0 : -1)];
		char[] chars = str.ToCharArray();

		Buffer.BlockCopy(chars, 2, bytes, 0, bytes.Length);
		return bytes;
	}
}
