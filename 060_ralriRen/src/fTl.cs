namespace ralriRen
{
	/// <summary>
	/// Represents an ASN1 object that takes over the tag it was decoded with.
	/// </summary>
	internal sealed class fTl : fTM
	{

		/// <summary>
		/// Creates a new fTl.
		/// </summary>
		public fTl() : base()
		{
			// The tag check is turned off because any tag is accepted and then copied over by Ob.
			dcc = false;
		}

		/// <summary>
		/// Decodes a fTl  from the specified data.
		/// </summary>
		/// <param name="codec">The ASN1 data.</param>
		public override void Ob(fTr codec)
		{
			// The base decode must run first so that the codec's last tag holds this object's tag
			// before H copies it.
			base.Ob(codec);
			H(codec);
		}

	}
}
