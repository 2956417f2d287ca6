/*
 * Schema table: slot 6 holds a vector of fields, n gives its length, and w wraps element index as
 * a heB that carries the metadata version.
 */
#pragma warning disable

namespace fi240Q
{
	internal class hAY : hAN
	{
		private int metadataVersion;

		public hAY(int offset, byte[] data, int version) : base(offset, data)
		{
			this.metadataVersion = version;
		}

		public int g()
		{
			return this.metadataVersion;
		}

		public int n()
		{
			int vector = this.B(6);
			return (vector != 0 ? this.x(vector) : 0);
		}

		public heB w(int index)
		{
			int vector = this.B(6);
			// Elements are 4-byte relative offsets, so index 2 is read 8 bytes past the start of
			// the vector data.
			return (vector == 0 ? null : new heB(this.metadataVersion, this.T(this.v(vector) + index * 4), this.X));
		}
	}
}
