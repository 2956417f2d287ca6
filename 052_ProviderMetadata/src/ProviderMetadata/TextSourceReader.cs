/*
 * Keeps the source string it was built with. ResolveText always returns null, and MatchesSource
 * tests for an exact match with it.
 */
using System;

namespace ProviderMetadata
{

	/// <summary>
	/// File Reader class
	/// </summary>
	internal sealed class TextSourceReader : xyv, Wqh {

		protected internal string Source = null;

		public TextSourceReader(string fileName) {
			Source = fileName;
		}

		public string ResolveText(string arg0) {
			string resStr = null;
			
			return resStr;
		}

		public bool MatchesSource(string child) {
			// Returns false while Source is null.
			bool result = Source != null && Source.Equals(child);
			return result;
		}
	}
}
