/*
 * Steps through a MatchCollection found in an input string, one match at a time. The constructor
 * stores both and calls A, which resets every offset and advances once, so r tells whether any
 * match exists and the first one is already current. Each V call moves on and records that match's
 * start and end, and g reads a group of the current match, so it needs a V call that returned
 * true.
 */
using System;
using System.Text.RegularExpressions;

namespace rxo200P
{
	internal sealed class RegexMatcher
	{
		private MatchCollection matches = null;

		private int nextIndex = 0;

		private Match current = null;

		private int start = 0;

		private int end = 0;

		private int previousEnd = 0;

		private bool hasMatch = false;

		private string input = "";

		public RegexMatcher(string text, MatchCollection matchCollection)
		{
			input = text;
			matches = matchCollection;
			this.A();
		}

		public bool r() { return this.hasMatch; }

		public bool V()
		{
			bool found = false;
			if (this.matches != null)
			{
				found = (this.nextIndex < this.matches.Count);
				if (found)
				{
					this.current = this.matches[this.nextIndex++];
					// previousEnd keeps the prior end before it is replaced: matches spanning 2..5
					// and then 8..9 leave previousEnd 5 and end 9.
					this.previousEnd = this.end;
					this.start = this.current.Index;
					this.end = this.start + this.current.Length;
				}
				else
				{
					this.current = null;
				}
			}
			return found;
		}

		public string g(int group)
		{
			return this.current.Groups[group].Value;
		}

		public void A() { this.nextIndex = 0; this.current = null; this.start = 0; this.end = 0; this.previousEnd = 0; this.hasMatch = this.V(); }
	}
}
