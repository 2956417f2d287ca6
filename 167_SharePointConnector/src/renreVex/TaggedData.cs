using System.Data.Common;
using System.Security.Cryptography.X509Certificates;
using System.Transactions;
using System.Windows.Forms;

namespace renreVex {
	internal sealed class TaggedData {
		public int Tag = 0;
		public byte[] Data = AQH.u;
		/// <summary>
		/// Reads the reader in a fixed order: the first f() value becomes Tag, and the second is
		/// the length passed to hk, so the reader must be at a record laid out that way.
		/// </summary>
		internal TaggedData(AsC reader) {
			this.Tag = reader.f();
			int length = reader.f();
			this.Data = reader.hk(length);
		}
		public TaggedData() {
			this.Tag = 0;
		}
		public TaggedData(int tag, byte[] data) {
			this.Tag = tag;
			this.Data = data;
		}
		public byte[] Serialize() {
			AsU writer = new AsU();
			writer.N(this.Tag);
			// A null Data is written as length 0 with no payload; for example, new TaggedData(5,
			// null) yields tag 5, then 0.
			int length = this.Data == null ? 0 : this.Data.Length;
			writer.N(length);
			if (length > 0)
				writer.e(this.Data);
			byte[] result = writer.s();
			return result;
		}
	}
	internal sealed class TaggedDataRecord {
		public byte[] FirstData;
		public byte[] SecondData;
		public byte[] ExtraData;
		/// <summary>
		/// Writes FirstTag, length, bytes, then SecondTag, length, bytes, then only a length and
		/// bytes for ExtraData, which has no tag; each field uses C, not N as in TaggedData.
		/// </summary>
		public byte[] Serialize() {
			AsU writer = new AsU();
			writer.C(this.FirstTag);
			int firstLength = this.FirstData == null ? 0 : this.FirstData.Length;
			writer.C(firstLength);
			if (firstLength > 0)
				writer.e(this.FirstData);
			writer.C(this.SecondTag);
			int secondLength = this.SecondData == null ? 0 : this.SecondData.Length;
			writer.C(secondLength);
			if (secondLength > 0)
				writer.e(this.SecondData);
			int extraLength = this.ExtraData == null ? 0 : this.ExtraData.Length;
			writer.C(extraLength);
			if (extraLength > 0)
				writer.e(this.ExtraData);
			byte[] result = writer.s();
			return result;
		}
		public int FirstTag = 0;
		public int SecondTag = 0;
		public TaggedDataRecord() {
		}
	}
}
