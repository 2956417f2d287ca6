/*
 * A token produced by eHs: u is its kind code and w its text.
 */
namespace rxo200P
{
	internal sealed class eHL
	{
		public int u;

		public string w = "";

		public eHL(int kind, string text)
		{
			u = kind;
			w = text;
		}

		/// <summary>
		/// A shared kind-4 token with empty text; eHs returns this same instance at end of input
		/// and for empty sections.
		/// </summary>
		public static eHL J = new eHL(4, "");
	}
}
