namespace cos160A {
	internal sealed class MiC {
		public string q = ""; //Association Name
		
		/// <summary>
		/// Ends in document order; the first two are used as the pair of ends.
		/// </summary>
		public Myp g = new Myp(2);	// Ends
		public Mip j = new Mip();	// Referential constraint

		public MiC(){ }
	}
}
