/*
 * Field table with the metadata version attached. Slot 4 is the name, 6 a flag byte, 8 a byte
 * value, 10 a sub-table, 12 the dictionary encoding and 14 the vector of child fields. Each
 * accessor returns null, false or 0 when its slot is absent.
 */
#pragma warning disable

namespace fi240Q
{
	internal class heB : hAN
	{
		private int metadataVersion;

		public heB(int version, int offset, byte[] data) : base(offset, data)
		{
			this.metadataVersion = version;
		}

		public int B()
		{
			return this.metadataVersion;
		}

		public string F()
		{
			int offset = base.B(4);
			return (offset != 0 ? this.n(offset + base.C) : null);
		}

		public bool h()
		{
			int offset = base.B(6);
			return offset != 0 && this.X[offset + base.C] != 0;
		}

		public byte C()
		{
			int offset = base.B(8);
			return (offset != 0 ? this.X[offset + base.C] : (byte)0);
		}

		public hAN I()
		{
			int offset = base.B(10);
			return (offset == 0 ? null : this.g(offset));
		}

		/// <summary>
		/// hAZ declares no constructor, so it is created empty and then pointed at the table
		/// through T, which also loads its vtable.
		/// </summary>
		public hAZ j()
		{
			int offset = base.B(12);
			if (offset != 0)
			{
				hAZ encoding = new hAZ();
				encoding.T(this.T(offset + base.C), this.X);
				return encoding;
			}
			else
			{
				return null;
			}
		}

		public int Q()
		{
			int offset = base.B(14);
			return (offset != 0 ? this.x(offset) : 0);
		}

		public heB B(int index)
		{
			int vector = base.B(14);
			return (vector == 0 ? null : new heB(this.metadataVersion, this.T(this.v(vector) + index * 4), this.X));
		}
	}
}
