namespace ralriRen
{
	/// <summary>
	/// Represents an ASN1 multivalue set&nbsp;of.
	/// </summary>
	internal sealed class fTo : fTJ
	{
		/// <summary>
		/// Multiplier combined with the sets added to this one.
		/// </summary>
		internal int H = 1;

		/// <summary>
		/// Creates a new instance of an ASN1 multivalue set&nbsp;of.
		/// </summary>
		internal fTo() : base() {}

		/// <summary>
		/// Creates a new instance of an ASN1 multivalue set&nbsp;of with the specified tag.
		/// </summary>
		/// <param name="code">A tag value denoting the implicit class and type used in the construction of this set.</param>
		internal fTo(int code) : base(code) {}

		/// <summary>
		/// Combines another ASN1 multivalue set&nbsp;of into this one.
		/// </summary>
		/// <param name="other">The set to combine.</param>
		internal void U(fTo other)
		{
			// When the multipliers match, the other set is passed to P; otherwise this multiplier
			// is scaled by the value base.L returns for it.
			if (H == other.H)
				P(other);
			else
				H = H * base.L(other);
		}

		internal void L(fTJ item)
		{
			// Items go to P only while the multiplier is still 1; after that each item only scales
			// the multiplier.
			if (H == 1)
				P(item);
			else
				H = H * base.L(item);
		}

		/// <summary>
		/// Adds an ASN1 multivalue set&nbsp;to this ASN1 multivalue set&nbsp;of.
		/// </summary>
		/// <param name="other">The ASN1 multivalue set&nbsp;to be added.</param>
		internal void o(fTo other)
		{
			// The reverse of U: equal multipliers scale the multiplier, and different ones pass
			// the set to P.
			if (H == other.H)
				H = H * base.L(other);
			else
				P(other);
		}

		/// <summary>
		/// Returns the string representation of the multivalue set.
		/// </summary>
		/// <returns>The string representation.</returns>
		public override string ToString()
		{
			// The text form is built from this set together with its current multiplier H.
			fQT code = new fQT(this, H);
			string result = code.ToString();
			return result;
		}
	}
}
