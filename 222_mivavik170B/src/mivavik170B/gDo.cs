namespace mivavik170B {
	/// <summary>
	/// Class that creates the parsers that fill batches of records.
	/// </summary>
	internal abstract class gDo {
		/// <summary>
		/// Server communication parameters.
		/// </summary>
		protected internal gHI X;
		/// <summary>
		/// Creates a parser that fills a batch of records.
		/// </summary>
		internal abstract ggq YI(ggM p0);
		protected gDo(){}
	}
}
