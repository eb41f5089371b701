/*
 * Reads and writes little-endian integers of 1, 2 and 4 bytes at an offset in a byte array,
 * widening every result to Int64. Signed reads take the unsigned value and, when its top bit is
 * set, negate its two's complement.
 */
using System;
using System.Windows.Forms;

namespace n_Data
	{
	public static class Data
		{
		public static Int64 GetInt8(byte[] BASE, int Addr)
			{
			Int64 num = BASE[Addr];
			if((num & 0x80) != 0)
				{
				// Example: byte 0xFE gives 254; 254 ^ 0xFF is 1, plus 1 is 2, so the result is -2.
				num = 0 - ((num ^ 0xFF) + 1);
				}
			return num;
			}

		public static Int64 GetInt16(byte[] BASE, int Addr)
			{
			Int64 num = BASE[Addr] + BASE[Addr + 1] * 256;
			
			if((num & 0x8000) != 0)
				{
				num = 0 - ((num ^ 0xFFFF) + 1);
				}
			return num;
			}

		public static Int64 GetInt32(byte[] BASE, int Addr)
			{
			// Multiplying by 256u keeps the sum unsigned, so a top byte of 0x80 or more does not
			// turn negative before the sign test.
			Int64 num = BASE[Addr] + BASE[Addr + 1] * 256u + BASE[Addr + 2] * 256u * 256u + BASE[Addr + 3] * 256u * 256u * 256u;
			if((num & 0x80000000) != 0)
				{
				num = 0 - ((num ^ 0xFFFFFFFF) + 1);
				}
			return num;
			}
		public static Int64 GetUint8(byte[] BASE, int Addr)
			{
			Int64 num = BASE[Addr];
			return num;
			}

		public static Int64 GetUint16(byte[] BASE, int Addr)
			{
			Int64 num = BASE[Addr] + BASE[Addr + 1] * 256;
			return num;
			}

		public static Int64 GetUint32(byte[] BASE, int Addr)
			{
			Int64 num = BASE[Addr] + BASE[Addr + 1] * 256u + BASE[Addr + 2] * 256u * 256u + BASE[Addr + 3] * 256u * 256u * 256u;
			return num;
			}
		public static void SetInt32(byte[] BASE, int Addr, Int64 Data)
			{
			UInt64 num;
			if(Data < 0)
				{
				// A negative value becomes its 32-bit two's complement: -1 gives 1, then
				// 0xFFFFFFFE, then 0xFFFFFFFF, stored as four 0xFF bytes with the low byte first.
				num = (UInt64)(0 - Data);
				num = num ^ 0xFFFFFFFF;
				num++;
				}
			else
				{
				num = (UInt64)Data;
				}
			BASE[Addr] = (Byte)(num % 0x100);
			BASE[Addr + 1] = (Byte)(num / 0x100 % 0x100);
			BASE[Addr + 2] = (Byte)(num / 0x100 / 0x100 % 0x100);
			BASE[Addr + 3] = (Byte)(num / 0x100 / 0x100 / 0x100 % 0x100);
			}

		}
	}
