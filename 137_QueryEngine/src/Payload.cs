/*
 * Serializes Kind, then the body length, then the body bytes; the cursor constructor reads that
 * same layout back in the same order.
 */
namespace QueryEngine
{
	internal sealed class Payload
	{
		public Payload() {
			this.Kind = 0;
		}
		public Payload(int kind, byte[] body) {
			this.Kind = kind;
			this.Body = body;
		}
		internal Payload(IBufferCursor cursor) {
			this.Kind = cursor.ReadInt32();
			int num = cursor.ReadInt32();
			this.Body = cursor.ReadBytes(num);
		}
		public byte[] Serialize() {
			ByteWriter writer = new ByteWriter();
			writer.WriteInt(this.Kind);
			// A null Body is written as length 0 with no bytes.
			int num = ((this.Body == null) ? 0 : this.Body.Length);
			writer.WriteInt(num);
			if (num > 0)
			{
				writer.WriteBytes(this.Body);
			}
			return writer.ToArray();
		}
		public int Kind;
		public byte[] Body = ByteHelpers.Empty;
	}
}
