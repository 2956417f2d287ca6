/*
 * Decrypts an entry stream one byte at a time: each byte is XORed with g.T(), and the plain byte
 * is fed back through g.T(byte), so bytes must pass through in order.
 */
using System.Runtime.CompilerServices;
using ruo200z;
namespace ruo200u
{
internal sealed class Ynb : WOF
{
	internal WOF u;
	internal YnE g;
	internal long E;
	internal long T;
	public Ynb(WOF input, byte[] password, long crc, long dosTime) : base()
	{
		this.u = input;
		this.g = new YnE(password);
		this.E = crc;
		this.T = dosTime;
		this.ReadHeader();
	}
	
	/// <summary>
	/// Reads the 12-byte header before any data. The last decrypted byte must equal the top byte of
	/// the CRC or bits 8..15 of the DOS time; for example, CRC 0xA1B2C3D4 gives 0xA1.
	/// </summary>
	private void ReadHeader()
	{
		for (int i = 0; i < 12; i++)
		{
			int value = this.u.gU();
			if (i == 11)
			{
				byte check = (byte)(value ^ this.g.T());
				byte crcByte = (byte)(this.E >> 24);
				byte timeByte = (byte)(this.T >> 8);
				if (check != crcByte && check != timeByte)
				{
					throw new ruiw377u.YKM(105, "The password supplied is incorrect.");
				}
			}
			this.g.T((byte)(value ^ this.g.T()));
		}
	}
	
	public override int gU()
	{
		int value = this.u.gU();
		if (value == -1)
		{
			return -1;
		}
		int plain = value & 255 ^ this.g.T();
		this.g.T((byte) plain);
		return plain & 255;
	}
	
	public override int wQ(byte[] buffer, int offset, int count)
	{
		int read = this.u.wQ(buffer, offset, count);
		for (int i = 0; i < read; i++)
		{
			buffer[offset + i] = (byte)(buffer[offset + i] & 255 ^ this.g.T());
			this.g.T(buffer[offset + i]);
		}
		return read;
	}
}
}
