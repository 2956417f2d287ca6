namespace QueryRewriting
{
	internal sealed class PacketBody : WireSection
	{
		internal HeaderSection Header = new HeaderSection();
		internal OptionsSection Options = new OptionsSection();
		internal FooterSection Footer = new FooterSection();
		internal ChecksumSection Checksum = new ChecksumSection();

		public PacketBody()
		{
			gax = 48;
			// Only the checksum has its own tag set here; the other parts keep their defaults.
			Checksum.gax = 160;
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
			Header.Serialize (b);
			Options.Serialize (b);
			Footer.Serialize (b);
			Checksum.Serialize (b);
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
			// The parts are read in the order they were written, and decoding returns early once a
			// part is incomplete, so the later parts stay at their defaults.
			b = Header.BN(a, b);
			if (!Header.T)
				return b;
			b = Options.BN(a, b);
			if (!Options.T)
				return b;
			b = Footer.BN(a, b);
			if (!Footer.T)
				return b;
			b = Checksum.BN(a, b);
			if (!Checksum.T)
				return b;
			// V runs only after all four parts are complete.
			b = V(a, b);
			return b;
		}
	}
}
