namespace ralriRen
{
	/// <summary>
	/// Represents an ASN1 object.
	/// </summary>
	internal class fTM
	{
		/// <summary>
		/// The tag defaults to 5. Subclasses overwrite it in their constructors.
		/// </summary>
		internal int d = 5;
		internal byte[] j = new byte[]{};
		/// <summary>
		/// When this is false, Ob skips the tag check.
		/// </summary>
		internal bool dcc = true;
		internal int k = 0;
		/// <summary>
		/// Only stored and returned here. Encoding never reads this flag.
		/// </summary>
		internal bool I = true;

		/// <summary>
		/// Sets the tag type for the object.
		/// </summary>
		/// <param name="code">A value denoting the tag of this object.</param>
		// This is to allow for explicit ASN1 class tags...
		public void L(int code) {d = code;}

		/// <summary>
		/// Sets the flag that controls whether the decoded tag is checked.
		/// </summary>
		/// <param name="status">False to skip the tag check when decoding.</param>
		public void o(bool status) {dcc = status;}

		/// <summary>
		/// Sets the definite-length encoding flag.
		/// </summary>
		/// <param name="definiteLength">True to ensure all encoded objects are definite-length (as needed in DER encodings for objects such as strings). False means indefinite-length encodings will be used.</param>
		public void f(bool definiteLength) { I = definiteLength;}

		/// <summary>
		/// Gets the definite-length encoding flag.
		/// </summary>
		/// <returns>True to ensure all encoded objects are definite-length (as needed in DER encodings for objects such as strings). False means indefinite-length encodings will be used.</returns>
		public bool g() {return I;}


		/// <summary>
		/// Encodes this ASN1 type.
		/// </summary>
		/// <param name="codec">An fTr to encode this object into.</param>
		public virtual void OY(fTr codec)
		{
			// The raw contents in j are written under tag d, with no interpretation.
			codec.n(j, d);
		}

		/// <summary>
		/// Decodes the underlying ASN1 type from the specified ASN1 object.
		/// </summary>
		/// <param name="data">The ASN1 object.</param>
		public void B(byte[] data)
		{
			Ob(new fTr(data));
		}

		/// <summary>
		/// Decodes the underlying ASN1 type from the specified ASN1 object.
		/// </summary>
		/// <param name="codec">The ASN1 object.</param>
		public virtual void Ob(fTr codec)
		{
			// Peeks at the class byte without consuming it, and the value is not used. Qk then
			// reads the tag and the length itself.
			int cl = codec.QA();
			// Qk must come before U, because U compares against the tag that Qk has just read.
			j = codec.Qk();
			if (dcc)
				U(codec);
		}


		/// <summary>
		/// Encodes this object into the underlying byte representation.
		/// </summary>
		/// <returns>The underlying byte representation.</returns>
		public byte[] P()
		{
			fTr asnType = new fTr();
			OY(asnType);
			byte[] data = asnType.lB();
			// The count is captured from the encoder used here, so it reflects only the most
			// recent encoding.
			k = asnType.lW();
			return data;
		}

		/// <summary>
		/// Compares the expected object type with the real object type and if they do not match throw an exception.
		/// </summary>
		/// <param name="codec">The ASN1 data.</param>
		protected internal void U(fTr codec)
		{
			// ignore the constructed bit when comparing...
			int c = codec.k() & ~0x20;
			// Bit 0x20 marks a constructed encoding. Masking it out lets a constructed 0x24 match
			// a primitive 0x04.
			if (c != (d & ~0x20))
			{
				throw new Boo(222, "ASN type mismatch. Expected: " + d + " Found: " + codec.x());
			}
		}



		/// <summary>
		/// Compares the expected object type with the real object type and if they do not match throw an exception.
		/// </summary>
		/// <param name="codec">The ASN1 data.</param>
		protected internal void A(fTr codec)
		{
			// This is stricter than U: it compares the enclosing tag exactly, including the
			// constructed bit.
			if (codec.x() != d)
			{
				throw new Boo(222, "ASN type mismatch. Expected: " + d + " Found: " + codec.x());
			}
		}


		/// <summary>
		/// Replaces the tag with the actual tag.
		/// </summary>
		/// <param name="codec">The ASN1 data.</param>
		protected internal void H(fTr codec)
		{
			// Takes over the tag that was just read, so encoding again reproduces the decoded tag.
			d = codec.k();
		}

	}
}
