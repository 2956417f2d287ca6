namespace cos160A {
	internal sealed class MiF { // EntitySet or Singleton
		public string I = "";	// Entity type name
		public string e = "";	// Name
		public bool b = false;	// Is a singleton
		/// <summary>
		/// Filled from NavigationPropertyBinding; maps a navigation property path to its target
		/// entity set.
		/// </summary>
		public MNK E = new MNK();	// Navigation property bindings, path to target
	}
}
