namespace QueryEngine
{
	/// <summary>
	/// Represents known system paths.
	/// </summary>
	internal sealed class PathMapping
	{
		public readonly string Alias;
		public readonly string Target;

		/// <summary>
		/// The alias is compared against an upper-cased path, so it must be given in upper case.
		/// </summary>
		public PathMapping(string n, string r)
		{
			this.Alias = n;
			this.Target = r;
		}
	}
}
