/*
 * Steps through a precomputed MatchCollection one match at a time and tracks the current match's
 * start and end and the end of the previous match.
 */
using System;
using System.Data.Common;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using System.Text.RegularExpressions;
using System.Security.Cryptography;



namespace rxo220u
{
	internal sealed class RegexMatcher
	{
	    private MatchCollection					matches					= null;
		private int 							nextIndex						= 0;
	    private Match 							current						= null;
		private int 							start						= 0;
		private int 							end						= 0;
		private int 							previousEnd						= 0;
		private bool							found						= false;
	    private string 							input					= "";  
        
        
		
		public RegexMatcher(string input, MatchCollection matches)
		{
			this.input= input;
			this.matches= matches;
			Reset();
		}

		/// <summary>
		/// Tells only whether the first match existed when Reset last ran. Later Next calls do not
		/// change it.
		/// </summary>
		public bool HasMatch()
		{
			return this.found;
		}
		
		/// <summary>
		/// Each call consumes one match, so the first call after construction or Reset yields the
		/// second match. When there are no more matches it clears current, and a later Group call
		/// then has no match to read.
		/// </summary>
		public bool Next()
		{
	        bool hasNext = false;
			if (matches != null)
			{
				hasNext = nextIndex < matches.Count;
				if (hasNext)
				{
				    current = matches[nextIndex++];
	                previousEnd = end;
					start = current.Index;
					end = start + current.Length;
	            }
	            else
	            {
					current = null;
	            }
	        }
			return hasNext;
		}

		public string Group(int index)
		{
			return current.Groups[index].Value;
		}

		public void Reset()
		{
			nextIndex				= 0;
			current				= null;
			start				= 0;
			end				= 0;
			previousEnd				= 0;
			// Reset already advances to the first match, so current is ready for Group right after
			// construction when found is true.
			found				= Next();
		}
	}
}
