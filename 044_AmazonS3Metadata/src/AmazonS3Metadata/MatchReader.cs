/*
 * Steps through a regex MatchCollection found in a text, keeping the current match, its start and
 * end offsets and the end of the previous match. The constructor calls Reset, which already
 * advances to the first match, so that match is current before any MoveNext call.
 */
using System;

namespace AmazonS3Metadata {
	internal class MatchReader {
		private System.Text.RegularExpressions.MatchCollection matches = null;
		private int index = 0;
		private System.Text.RegularExpressions.Match current = null;
		private int start = 0;
		private int end = 0;
		private int previousEnd = 0;
		private bool hasMatches = false;
		private string input = "";
		public MatchReader(string text, System.Text.RegularExpressions.MatchCollection found) : base() {
			input = text;
			matches = found;
			this.Reset();
		}
		/// <summary>
		/// Returns false and clears current once all matches are read; with a null collection it
		/// returns false and leaves current unchanged.
		/// </summary>
		public bool MoveNext() {
			bool found = false;
			if (matches != null) {
				found = index < matches.Count;
				if (found) {
					current = matches[index++];
					previousEnd = end;
					start = current.Index;
					end = start + current.Length;
				} else {
					current = null;
				}
			}
			return found;
		}
		/// <summary>
		/// Reports whether a first match existed at the last Reset, not whether a current match is
		/// still left.
		/// </summary>
		public bool HasCurrent() {
			return hasMatches;
		}
		/// <summary>
		/// Group 0 is the whole match; this throws when there is no current match.
		/// </summary>
		public string GetGroupValue(int group) {
			return current.Groups[group].Value;
		}
		public void Reset() {
			index = 0;
			current = null;
			start = 0;
			end = 0;
			previousEnd = 0;
			hasMatches = MoveNext();
		}
	}
}
