namespace cos160A {
	internal class Mid { // ComplexType
		public string o = "";//Name
		public string E = "";//Namespace
		public string Y = "";//BaseType
		/// <summary>
		/// Its properties are copied into an entity type under the name "property.member".
		/// </summary>
		public Myp w = new Myp(); // Properties
		
		public Mid(){ }
	}
}
