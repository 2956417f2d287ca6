namespace dxo200P
{
	/// <summary>
	/// Class represents the COMMIT command, which informs the service
	/// that it needs to commit (or save) any updates made during a transaction.
	/// </summary>
	public class Oxb : OxS
	{
		/// <summary>
		/// Creates an empty COMMIT command.
		/// </summary>
		public Oxb(GF resources) : base(resources)
		{
		}

		/// <summary>
		/// Ignores the visitor.
		/// </summary>
		public override void aa(OFl visitor)
		{
		}

		/// <summary>
		/// Parses a COMMIT command from the tokens.
		/// </summary>
		public Oxb(OGM expression, GF resources) : base(resources)
		{
			expression.E("COMMIT");
			OGS current = expression.B();
			// The token after COMMIT must satisfy r(). Any other token raises a query exception
			// quoting its text.
			bool flag = current.r();
			if (!flag)
			{
				throw OwU.RN("QueryException", "Unexpected token encountered: [{0}].", new object[]
				{
					current.f
				});
			}
		}

		/// <summary>
		/// Copies this command into a new command, and returns the copy.
		/// </summary>
		public override object yI()
		{
			// The copy starts with no resources. aD then copies the base state, which is all this
			// command holds.
			Oxb dup = new Oxb((GF)null);
			dup.aD(this);
			object ret = dup;
			return ret;
		}

		/// <summary>
		/// Copies 'source' into this command.
		/// </summary>
		protected override void aD(OxS source)
		{
			base.aD(source);
		}
	}
}
