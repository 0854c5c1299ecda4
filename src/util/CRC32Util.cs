/*
 * Table-driven CRC-32 using the reflected polynomial 0xEDB88320, an initial value of 0xFFFFFFFF
 * and a final complement. The constructor builds the 256-entry table once, and each overload feeds
 * bytes through CalcCrc32. The uint result widens to long, so it is never negative.
 */
using System.IO;

namespace com.hp.btb.cee.util
{
	public class CRC32Util
	{
		protected uint[] tableCRC32_;

		public CRC32Util()
		{
			tableCRC32_ = new uint[256];
			uint crc;
			uint reflection = 0xedb88320;
			for(int i = 0; i < 256; i++)
			{
				crc = (uint)i;
				for(int j = 8; j > 0; j--)
				{
					if((crc & 1) == 1)

						crc = (crc >> 1) ^ reflection;

					else

						crc >>= 1;
				}
				tableCRC32_[i] = crc;
			}
		}

		public long getCRC32(BufferedStream _obj_buff_stream)
		{
			int _byte_buff;
			uint crc = 0xffffffff;
			while((_byte_buff = _obj_buff_stream.ReadByte()) != -1)
			{
				CalcCrc32((byte)_byte_buff, ref crc);
			}

			return ~ crc;
		}
		public long getCRC32(string _str_buff)
		{
			uint crc = 0xffffffff;
			for(int i = 0; i< _str_buff.Length; i++)
			{
				// Each char is cast to byte, keeping only its low 8 bits, so text outside that
				// range is not hashed as its UTF-8 bytes.
				CalcCrc32((byte)_str_buff[i], ref crc);
			}
			return ~ crc;
		}

		public long getCRC32(byte[] _buffer)
		{
			uint crc = 0xffffffff;
			for(int i = 0; i< _buffer.Length; i++)
			{
				CalcCrc32(_buffer[i], ref crc);
			}
			return ~ crc;
		}

		private void CalcCrc32(byte _byte_buff, ref uint _crc32_value)
		{
			// The table index is the low byte of the running CRC XORed with the input byte, then
			// the CRC is shifted right by 8.
			_crc32_value = (_crc32_value >> 8) ^ tableCRC32_[_byte_buff ^ (_crc32_value & 0x000000ff)];
		}
	}
}
