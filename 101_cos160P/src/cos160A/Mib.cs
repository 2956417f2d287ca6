namespace cos160A {
	// An entity type from the metadata document
	internal sealed class Mib {
		public string F = ""; 	// Name 
		public string x = ""; 	// Namespace
		public string M = ""; 	// BaseType
		 
		/// <summary>
		/// Each entry is written as namespace plus property name.
		/// </summary>
		public Myp B = new Myp(); // Qualified names of the key properties
		public Myp j = new Myp();  // Properties
		public Myl<Mis> p = new Myl<Mis>(); // Navigation properties
		
		// Constructor
		public Mib(){ }
	}
}
