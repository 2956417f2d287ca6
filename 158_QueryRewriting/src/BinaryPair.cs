/*
 * Holds two SequenceValue children, First and Second, which are always written and read in that
 * order. TbsCertificate2 uses one of these as its Validity field.
 */
namespace QueryRewriting
{
	internal sealed class BinaryPair : Asn1Object
	{
		internal static byte[] Sentinel;

		#region Private Data
		internal SequenceValue First = new SequenceValue();
		internal SequenceValue Second = new SequenceValue();
		#endregion

		#region Constructors
		/// <summary>
		/// Default constructor.
		/// </summary>
		public BinaryPair()
		{
			fqj = 0x30;
		}
		#endregion

		public override void Encode(ExtensionBuilder writer)
		{
			ExtensionBuilder builder = new ExtensionBuilder();
			this.First.Encode(builder);
			Second.Encode(builder);
			builder.VOS(fqj);
			writer.VOm(builder.VdK());
		}

		/// <summary>
		/// Returns as soon as a child's O is still false, so Second is never read before First is
		/// done. Otherwise the final offset comes from Y.
		/// </summary>
		protected internal override int DecodeContent(byte[] data, int offset)
		{
			offset = this.First.Decode(data, offset);
			if(!this.First.O)
			{
				return offset;
			}

			offset = Second.Decode(data, offset);
			if(!Second.O)
			{
				return offset;
			}

			offset = this.Y(data, offset);

			return offset;
		}
	}
}
