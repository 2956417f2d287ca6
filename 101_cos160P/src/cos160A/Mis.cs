using System;
using System.Data.Common;

namespace cos160A {
	internal sealed class Mis { // NavigationProperty
		public string T = "";//Name
		public string n = "";//Type
		
		public string g = "";//ToRole
		public string l = "";//FromRole
		public string m = "";//Relationship
		public string K = "";//Nullable
		public string u = "";//Partner
		public bool q = false;//ContainsTarget
		
		/// <summary>
		/// Only filled for version 4 documents.
		/// </summary>
		public Myl<Mip> o = new Myl<Mip>(); // Referential constraints
		
		public Mis(){ }
	}
}
