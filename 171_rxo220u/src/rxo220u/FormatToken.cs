using  rxo220u;



namespace rxo220u
{
	/// <summary>
	/// A token produced by the format tokenizer.
	/// </summary>
	internal class FormatToken {
		public int R;
		public string k = "";
		public FormatToken(int kind, string text) {
			this.R = kind;
			k = text;
		}
		/// <summary>
		/// Shared empty token of kind 4, returned at end of input and when nothing matched.
		/// </summary>
		public static FormatToken G = new FormatToken(4, "");
	}
}
