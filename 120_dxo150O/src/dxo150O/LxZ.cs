/*
 * Wraps a System.IO.Stream behind overridable members so subclasses such as LVL and LVr can
 * redirect writes. Implicit conversions turn a stream into a wrapper and back, mapping null to
 * null, and the parameterless constructor backs the wrapper with a MemoryStream.
 */
using System.IO;
namespace dxo150O
{
	internal class LxZ
	{
		protected internal Stream D;

		public static implicit operator Stream(LxZ wrapper)
		{
			Stream result = wrapper?.D;
			return result;
		}

		public static implicit operator LxZ(Stream stream)
		{
			LxZ result = ((stream == null) ? null : new LxZ(stream));
			return result;
		}

		internal LxZ(Stream stream)
		{
			D = stream;
		}

		internal LxZ()
			: this(new MemoryStream())
		{
		}

		public virtual bool mW()
		{
			bool canSeek = D.CanSeek;
			return canSeek;
		}

		public virtual int mz()
		{
			int result = (int)(D.Length - D.Position & 0xFFFFFFF);
			return result;
		}

		public virtual long HD(long offset)
		{
			long position = D.Seek(offset, SeekOrigin.Current);
			return position;
		}

		public virtual int Hu()
		{
			int result = D.ReadByte();
			return result;
		}

		public virtual int Hy(byte[] buffer)
		{
			int result = pq(buffer, 0, buffer.Length);
			return result;
		}

		public virtual int pq(byte[] buffer, int offset, int count)
		{
			int num = D.Read(buffer, offset, count);
			// Returns -1 instead of 0 at end of stream, which is what read loops such as those in
			// LVD test for.
			int result = ((num != 0) ? num : (-1));
			return result;
		}

		public virtual void HX(string text)
		{
			HX(LNG.U(text));
		}

		public virtual void HX(long value)
		{
			D.WriteByte((byte)value);
		}

		/// <summary>
		/// Only the low byte is written, so the value 300 writes 44.
		/// </summary>
		public virtual void HX(int value)
		{
			D.WriteByte((byte)value);
		}

		public virtual void HX(char value)
		{
			D.WriteByte((byte)value);
		}

		public virtual void pC(byte[] buffer, int offset, int count)
		{
			D.Write(buffer, offset, count);
		}

		public virtual void HX(byte[] buffer)
		{
			pC(buffer, 0, buffer.Length);
		}

		public virtual byte[] F()
		{
			// Returns the contents only for a MemoryStream; any other stream gives null.
			byte[] result = ((!(D is MemoryStream memoryStream)) ? null : memoryStream.ToArray());
			return result;
		}

		public virtual void Hp()
		{
			if (D != null)
			{
				D.Close();
			}
		}

		public virtual void HK()
		{
			D.Flush();
		}
	}
}
