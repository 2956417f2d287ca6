namespace App.Results {
	internal sealed class CountedName : CountedNameBase {
		/// <summary>
		/// Passes count and name unchanged to the base constructor, adding no state.
		/// </summary>
		public CountedName(int count, string name)
			: base(count, name) { }
	}
}
