/*
 * Supplies an escape character, literal prefixes and markers through virtual methods that
 * subclasses may override. Default is a shared instance that keeps every base value.
 */
namespace Archiving {
	public abstract class SyntaxOptions {
		public static SyntaxOptions Default = new SyntaxOptions.DefaultOptions();

		private sealed class DefaultOptions : SyntaxOptions {
			public DefaultOptions() {}
		}

		public virtual char EscapeChar() {
			return '\\';
		}

		/// <summary>
		/// A new array is built on each call.
		/// </summary>
		public virtual string[] Prefixes() {
			string[] result;
			string[] prefixes = new string[3];
			prefixes[0] = "_latin1";
			prefixes[1] = "_utf8";
			prefixes[2] = "N";

			result = prefixes;
			return result;
		}

		public virtual string[] Markers() {
			string[] result;
			string[] markers = new string[2];
			markers[0] = "?";
			markers[1] = "@";

			result = markers;
			return result;
		}
		protected SyntaxOptions() {}
	}
}
