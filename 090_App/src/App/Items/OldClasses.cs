namespace App.Items {
	/// <summary>
	/// Adds no members of its own; its constructor only forwards to ItemBase.
	/// </summary>
	internal class NumberedItem : ItemBase {
		public NumberedItem(int b, string d) : base(b, d) {}
	}
	internal class GenericItem : ItemBase {
		/// <summary>
		/// Passes zero to the base constructor.
		/// </summary>
		public GenericItem() : base(0) {}
		public GenericItem(int b, string d) : base(b, d) {}
		public GenericItem(string b) : base(b) {}
	}
}
