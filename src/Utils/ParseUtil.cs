using System;
using System.IO;
using System.Text;

namespace Game.Utils
{
	/// <summary>
	/// Readers for the binary config streams (item and compose config). The format, all values
	/// little-endian:
	///   Int32    4 bytes, two's complement.
	///   Byte     1 byte, unsigned.
	///   Float32  4 bytes, IEEE 754 single.
	///   Bool     1 byte, 0 false, anything else true.
	///   String   Int32 byte length, then that many UTF-8 bytes (length 0 is the empty string).
	///   Arrays   Int32 count, then that many elements; a count of 0 reads as null (no array).
	/// </summary>
	public static class ParseUtil
	{
		public static int ReadInt32(MemoryStream ms)
		{
			byte[] bytes = ReadBytes(ms, 4);
			return bytes[0] | bytes[1] << 8 | bytes[2] << 16 | bytes[3] << 24;
		}

		public static byte ReadByte(MemoryStream ms)
		{
			return (byte)ms.ReadByte();
		}

		public static bool ReadBool(MemoryStream ms)
		{
			return ReadByte(ms) != 0;
		}

		public static float ReadFloat32(MemoryStream ms)
		{
			return BitConverter.Int32BitsToSingle(ReadInt32(ms));
		}

		public static string ReadString(MemoryStream ms)
		{
			int length = ReadInt32(ms);
			return Encoding.UTF8.GetString(ReadBytes(ms, length));
		}

		public static int[] ReadInt32Array(MemoryStream ms)
		{
			int count = ReadInt32(ms);
			if (count == 0)
			{
				return null;
			}
			int[] array = new int[count];
			for (int i = 0; i < count; i++)
			{
				array[i] = ReadInt32(ms);
			}
			return array;
		}

		public static string[] ReadStringArray(MemoryStream ms)
		{
			int count = ReadInt32(ms);
			if (count == 0)
			{
				return null;
			}
			string[] array = new string[count];
			for (int i = 0; i < count; i++)
			{
				array[i] = ReadString(ms);
			}
			return array;
		}

		private static byte[] ReadBytes(MemoryStream ms, int count)
		{
			byte[] bytes = new byte[count];
			ms.Read(bytes, 0, count);
			return bytes;
		}
	}
}
