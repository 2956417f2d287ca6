namespace QueryRewriting
{
	/// <summary>
	/// A packet holds the body, then the extension, then the trailer, and always writes them in
	/// that order.
	/// </summary>
	internal sealed class Packet : WireSection
	{
		internal PacketBody Core = new PacketBody();
		internal ExtensionSection Extension = new ExtensionSection();
		internal TrailerSection Trailer = new TrailerSection();

		public Packet()
		{
			gax = 48;
		}

		/// <summary>
		/// Encodes the message.
		/// </summary>
		/// <remarks>
		/// Encodes the current message object into an encoded message.
		/// </remarks>
		public override void Serialize(WireWriter a)
		{
			WireWriter b = new WireWriter();
			Core.Serialize (b);
			Extension.Serialize (b);
			Trailer.Serialize (b);
			// The tag is written after the child sections so that it follows their bytes.
			b.s(gax);
			a.n(b.dk());
		}

		/// <summary>
		/// Decodes a message.
		/// </summary>
		/// <remarks>
		/// Takes a byte array containing an encoded message and fills this message object from it.
		/// </remarks>
		protected internal override int Deserialize(byte[] a, int b)
		{
			// Each section is decoded in turn, and decoding stops at the first incomplete one,
			// returning that section's end offset.
			b = Core.BN(a, b);
			if (!Core.T)
				return b;
			b = Extension.BN(a, b);
			if (!Extension.T)
				return b;
			b = Trailer.BN(a, b);
			if (!Trailer.T)
				return b;
			b = V(a, b);
			return b;
		}
	}
}
