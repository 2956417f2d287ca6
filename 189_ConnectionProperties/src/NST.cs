/*
 * Resolves slash-separated path expressions against element nodes, and turns parser node callbacks
 * into markup text. NamespaceResolver parses an expression once in Resolve into one of four modes.
 * Matches then tests elements against it, while Replace seeds and adjusts per-step PathEntry
 * records as the current element changes. XmlFormatWriter receives nodes through WriteNode, keyed
 * by a numeric kind; it builds tags with sorted name lists and escaped values, and routes all text
 * through WriteOutput. When the write state is 2 or 3 it makes two passes: the first only builds
 * ScopeEntry records, the second writes, and ResetDocument switches between them.
 */
using System;
namespace ConnectionProperties
{	using System.Collections;

	internal sealed class NamespaceResolver
	{
		/// <summary>
		/// Set by Resolve. 3 matches everything, 0 and 1 delegate to the single node, and 2 walks
		/// the step list; Reset returns it to 0.
		/// </summary>
		private int mode;
		/// <summary>
		/// Holds the caller's unprocessed expression text, which GetResult returns.
		/// </summary>
		private TextBuilder path = new TextBuilder();
		private NamespaceNode node = new NamespaceNode();
		/// <summary>
		/// One NamespaceNode per non-empty segment of a slash expression; used only in mode 2.
		/// </summary>
		private NodeList steps = new NodeList();
		/// <summary>
		/// PathEntry progress records for mode 2. Matches reads only the newest one and may add to
		/// it, while Replace seeds and truncates it.
		/// </summary>
		private NodeList entries = new NodeList();
		public NamespaceResolver()
		{
			// Calling Reset here gives a new resolver the same state as a reused one.
			Reset();
			return ;
		}

		public void Reset()
		{
			this.mode = 0;
			this.path.a();
			this.node.y();
			this.steps.Clear();
			this.entries.Clear();
			return ;
		}

		public string GetResult()
		{
			string b = this.path.w();
			return b;
		}

		/// <summary>
		/// Returns 0 on success or a nonzero code. Every call resets first, so a failing call
		/// leaves mode 0 plus any steps parsed before the failing segment.
		/// </summary>
		public int Resolve(string b)
		{
			this.Reset();
			// The checks run on a separate copy, so path keeps the exact text passed in.
			TextBuilder c = new TextBuilder();
			c.B(b);
			c.u();
			this.path.B(b);
			int d = 0;
			// An expression whose processed copy has H() of 0, or passes GJ("/"), selects mode 3,
			// in which Matches returns true for any element.
			if ((c.H() == 0 || c.GJ("/")))
			{
				this.mode = 3;
			}
			else
			{
				// Mode 0 is already set by Reset, so assigning it after a successful parse only
				// records the outcome.
				if (c.Gl("@"))
				{
					d = this.node.y(b);
					if (d == 0)
					{
						this.mode = 0;
					}
				}
				else
				{
					// Each segment is processed like the whole expression, and segments with H()
					// of 0 are skipped; the first segment whose parse is nonzero aborts with that
					// code and leaves mode 0.
					if (c.Gl("/"))
					{
						TextBuilder f = new TextBuilder();
						HeaderReader g = new HeaderReader();
						g.e(b, "/");
						while (g.G())
						{
							f.B(g.p());
							f.u();
							if (f.H() > 0)
							{
								NamespaceNode h = new NamespaceNode();
								d = h.y(f.w());
								if (d != 0)
								{
									return d;
								}
								this.steps.Add(h);
							}
						}
						// The loop returns on any nonzero code, so d is 0 whenever this point is
						// reached.
						if (d == 0)
						{
							this.mode = 2;
						}
					}
					else
					{
						// The result is forced to 1 when either of the node's X() or e() checks
						// holds, even if y succeeded, so the expression is rejected.
						d = this.node.y(b);
						if (this.node.X() || this.node.e())
						{
							d = 1;
						}
						if (d == 0)
						{
							this.mode = 1;
						}
					}
				}
			}
			return d;
		}

		/// <summary>
		/// Mode 2 inspects only the newest PathEntry and may add a new one, so results depend on
		/// the order of earlier Matches and Replace calls.
		/// </summary>
		public bool Matches(ElementNode b)
		{
			bool result;
			if (this.mode != 3)
			{
				if (this.mode != 0)
				{
					if (this.mode != 1)
					{
						if (this.mode == 2)
						{
							// No entry exists until Replace seeds one, and seeding can fail, so
							// nothing matches yet.
							if (this.entries.Count == 0)
							{
								result = false;
								return result;
							}
							PathEntry c = (PathEntry)CollectionUtil.i(this.entries);
							// An entry whose X() is null succeeds only when its index F() has
							// reached the step count.
							if (c.X() == null)
							{
								if (c.F() >= this.steps.Count)
								{
									result = true;
									return result;
								}
							}
							else
							{
								// Otherwise the step at the entry's index is tested against b
								// through N; a match on the last step completes the path.
								NamespaceNode d = (NamespaceNode)this.steps[c.F()];
								if (c.N(b, d))
								{
									if (c.F() == this.steps.Count - 1)
									{
										result = true;
										return result;
									}
									// On a partial match, an entry for b pointing one step further
									// is added, primed from that step's t(). For example, with
									// steps [a,b,c] and a match at index 0, an entry at index 1 is
									// added and false is returned.
									PathEntry f = new PathEntry();
									f.X(b);
									f.e(c.F() + 1);
									if (this.steps.Count > c.F() + 1)
									{
										NamespaceNode g = (NamespaceNode)this.steps[c.F() + 1];
										f.S(g.t());
									}
									this.entries.Add(f);
								}
							}
						}
						result = false;
						return result;
					}
					else
					{
						result = this.node.X(b);
						return result;
					}
				}
				else
				{
					result = this.node.e(b);
					return result;
				}
			}
			result = true;
			return result;
		}

		/// <summary>
		/// Does nothing outside mode 2. A null b restarts tracking from c, while a non-null b
		/// rebinds every entry whose G() is b to c and drops the entries above it.
		/// </summary>
		public void Replace(ElementNode b, ElementNode c)
		{
			if (this.mode != 2)
			{
				return;
			}
			if (b == null)
			{
				this.entries.Clear();
				PathEntry d = new PathEntry();
				d.X(c);
				NamespaceNode f = (NamespaceNode)this.steps[0];
				bool flag = false;
				// A first step with X() or e() set seeds index 0. A first step that accepts c
				// directly seeds index 1, so the next comparison starts at the second step.
				// Otherwise no entry is added.
				if (f.X() || f.e())
				{
					d.e(0);
					flag = true;
				}
				else
				{
					if (f.X(c))
					{
						d.e(1);
						flag = true;
					}
				}
				// The seed is primed from the second step's t(), as Matches primes the entries it
				// adds.
				if (this.steps.Count > 1)
				{
					NamespaceNode g = (NamespaceNode)this.steps[1];
					d.S(g.t());
				}
				if (flag)
				{
					this.entries.Add(d);
					return;
				}
				return;
			}
			else
			{
				// The bound is re-read on each pass because truncation shrinks the list. For
				// example, a hit at index 1 in four entries leaves two entries, and the loop then
				// stops.
				int h = 0;
				int i = this.entries.Count;
				while (h < i)
				{
					PathEntry k = (PathEntry)this.entries[h];
					if (k.G() == b)
					{
						k.t(c);
						int l = this.entries.Count - 1;
						while (l > h)
						{
							this.entries.RemoveAt(l);
							l--;
						}
					}
					h++;
					i = this.entries.Count;
				}
				return;
			}
		}
	}
	/// <summary>
	/// Overrides WriteNode, ResetDocument and WriteOutput of EdiReader to serialize nodes, with
	/// options set through the public setters.
	/// </summary>
	internal sealed class XmlFormatWriter:EdiReader
	{
		/// <summary>
		/// Values 2 and 3 make IsExclusive true; values 1, 3 and 5 let kind 3 nodes be written.
		/// </summary>
		private int writeState;
		/// <summary>
		/// Set after a top-level kind 3 or 5 write, so the next non-empty output is preceded by
		/// "\n".
		/// </summary>
		private bool pendingNewline;
		/// <summary>
		/// Becomes true at the first non-empty write; later top-level kind 3 and 5 output is then
		/// separated by "\n".
		/// </summary>
		private bool hasOutput;
		/// <summary>
		/// When false, kind 4 nodes are dropped.
		/// </summary>
		private bool indent;
		private bool normalizeNewlines;
		private bool escapeCData;
		/// <summary>
		/// Used only in exclusive mode: 0 is the scope-building pass and 1 is the writing pass.
		/// </summary>
		private int pass;
		/// <summary>
		/// Counts kind 1 nodes in the current pass and is never decremented, so it numbers elements
		/// in order, and scopes are keyed by that number.
		/// </summary>
		private int depth;
		/// <summary>
		/// Filled by WritePrefixedName; exclusive mode removes the entries it resolves.
		/// </summary>
		private StringList prefixList = new StringList();
		/// <summary>
		/// ScopeEntry records built in pass 0 and looked up by depth.
		/// </summary>
		private NodeList scopes = new NodeList();
		public XmlFormatWriter(object d, object aa) : base(d, aa)
		{
			this.ResetState();
			return ;
		}

		/// <summary>
		/// The new IsExclusive value is passed to the base through C right away.
		/// </summary>
		public void SetWriteState(int d)
		{
			writeState = d;
			base.C(this.IsExclusive());
		}

		public void WriteRaw(string d)
		{
			this.LoadRules(d);
		}

		public void WritePrefixedName(string d)
		{
			// Earlier names are discarded first; a null or empty argument leaves the list that
			// way.
			this.prefixList.m();
			if (((d != null && d.Length != 0)))
			{
				this.H(d, " ", this.prefixList);
			}
		}

		public void SetIndent(bool d)
		{
			indent = d;
		}

		public void SetNormalizeNewlines(bool d)
		{
			normalizeNewlines = d;
		}

		public void SetEscapeCData(bool d)
		{
			escapeCData = d;
		}

		/// <summary>
		/// prefixList is not touched here. Newline normalization defaults on, while indentation and
		/// CDATA escaping default off.
		/// </summary>
		private void ResetState()
		{
			writeState = 0;
			pendingNewline = false;
			hasOutput = false;
			pass = 0;
			depth = 0;
			this.scopes.Clear();
			indent = false;
			normalizeNewlines = true;
			escapeCData = false;
			return ;
		}

		/// <summary>
		/// The steps run in a fixed order: optional newline normalization, entity decoding, removal
		/// of leading kj characters when no element is open, and finally removal of every remaining
		/// carriage return. For example, "a\r\nb\rc" normalizes to "a\nb\nc".
		/// </summary>
		private string FormatText(string d)
		{
			TextBuilder aa = new TextBuilder();
			if (normalizeNewlines)
			{
				int ab = d.Length;
				for (int ac = 0; ac < ab; ac++)
				{
					char ad = d[ac];
					// A CR directly before LF is dropped, and a lone CR becomes LF.
					if (ad == '\r')
					{
						if (((ac + 1 < ab && d[ac + 1] == '\n')))
						{
							continue;
						}
						ad = '\n';
					}
					aa.w(ad);
				}
				d = aa.w();
			}
			TextBuilder ae = new TextBuilder();
			this.DecodeEntities(d, ae);
			d = ae.w();
			// Outside any element, text made only of kj characters yields an empty result.
			if ((this.GetElementCount() == 0))
			{
				int ac = 0;
				int ab = d.Length;
				while (ac < ab && this.kj(d[ac]))
				{
					ac++;
				}
				if (ac < ab)
				{
					d = d.Substring(ac);
				}
				else
				{
					return "";
				}
			}
			TextBuilder af = new TextBuilder();
			int ab2 = d.Length;
			int ac2 = 0;
			while (ac2 < ab2)
			{
				char ad = d[ac2];
				// CRs that survive, because normalization is off or because "&#13;" was decoded,
				// are replaced by nothing.
				if (ad == '\r')
				{
					af.G("");
				}
				else
				{
					af.w(ad);
				}
				ac2++;
			}
			OutputBuffer.B(af.w());
			string ag = OutputBuffer.w();
			return ag;
		}

		/// <summary>
		/// Uses a state machine over the characters. State 0 waits for '&lt;' and 1 waits for '?',
		/// dropping anything else. State 2 skips kj characters, 3 copies content, 4 copies
		/// everything after a line break, 5 folds a kj run into one space, 6 follows a '?', and 7
		/// drops everything after "?&gt;".
		/// </summary>
		private string NormalizeProcessingInstruction(string d)
		{
			TextBuilder aa = new TextBuilder();
			int ab = 0;
			int ac = d.Length;
			for (int ad = 0; ad < ac; ad++)
			{
				char ae = d[ad];
				switch (ab)
				{
				case 0:
				{
					if (ae == '<')
					{
						aa.w(ae);
						ab = 1;
					}
					break;
				}
				case 1:
				{
					if (ae == '?')
					{
						aa.w(ae);
						ab = 2;
					}
					break;
				}
				case 2:
				{
					if (!this.kj(ae))
					{
						aa.w(ae);
						if (ae == '?')
						{
							ab = 6;
						}
						else
						{
							ab = 3;
						}
					}
					break;
				}
				case 3:
				{
					// A CRLF pair is consumed as one break, written as LF when normalizing and
					// kept as CRLF otherwise; state 4 then copies the rest without folding.
					if (ae == '\r')
					{
						if (((ac > ad + 1 && d[ad + 1] == '\n')))
						{
							if (normalizeNewlines)
							{
								aa.w('\n');
							}
							else
							{
								aa.G("\r\n");
							}
							ad++;
						}
						else
						{
							aa.w(normalizeNewlines ? '\n' : ae);
						}
						ab = 4;
					}
					else
					{
						if (ae == '\n')
						{
							aa.w(ae);
							ab = 4;
						}
						else
						{
							if (this.kj(ae))
							{
								ab = 5;
							}
							else
							{
								aa.w(ae);
							}
						}
					}
					break;
				}
				case 4:
				{
					aa.w(ae);
					if (ae == '?')
					{
						ab = 6;
					}
					break;
				}
				// A '?' not followed by '>' returns to content copying.
				case 6:
				{
					aa.w(ae);
					if (ae == '>')
					{
						ab = 7;
					}
					else
					{
						ab = 3;
					}
					break;
				}
				case 7:
				{
					break;
				}
				case 5:
				{
					// A kj run directly before '?' is dropped; before any other character it
					// becomes a single space.
					if (!this.kj(ae))
					{
						if (ae == '?')
						{
							aa.w(ae);
							ab = 6;
						}
						else
						{
							aa.w(' ');
							aa.w(ae);
							ab = 3;
						}
					}
					break;
				}
				}
			}
			OutputBuffer.B(aa.w());
			string af = OutputBuffer.w();
			return af;
		}

		/// <summary>
		/// Starts from aa. When X(d, "CDATA") holds and escapeCData is false, l is called with
		/// &amp;, &lt; and &gt; and their entity forms, &amp; first; otherwise B is called with ab.
		/// </summary>
		private string FormatCData(string d, string aa, string ab)
		{
			TextBuilder ac = new TextBuilder();
			ac.B(aa);
			if ((this.X(d, "CDATA") && !escapeCData))
			{
				ac.l("&", "&amp;");
				ac.l("<", "&lt;");
				ac.l(">", "&gt;");
			}
			else
			{
				ac.B(ab);
			}
			OutputBuffer.B(ac.w());
			string ad = OutputBuffer.w();
			return ad;
		}

		/// <summary>
		/// Fills four lists for the current element. d comes from V and aa from C; after namespace
		/// handling and sorting, ab receives values for d via FindLast and ac values for aa via
		/// ResolveValue. AppendStartTag pairs each name list with its value list by index, so each
		/// value list must line up with its name list.
		/// </summary>
		private void CollectAttributes(StringList d, StringList aa, StringList ab, StringList ac)
		{
			TextBuilder ad = new TextBuilder();
			ElementNode ae = this.GetLastElement();
			ae.V(d);
			ae.C(aa);
			this.ResolveNamespaceDeclarations(d);
			this.SortNames(d);
			this.SortNamespaceDeclarations(aa);
			int af = 0;
			while (af < d.w())
			{
				// A name blanked by ResolveNamespaceDeclarations still gets an empty value so
				// indexes stay aligned; AppendStartTag skips it.
				if (((d.X(af) == "")))
				{
					ab.a("");
				}
				else
				{
					this.EscapeAttributeValue(this.FindLast(d.X(af), true), ad);
					ab.a(ad.w());
				}
				af++;
			}
			af = 0;
			while (af < aa.w())
			{
				this.EscapeAttributeValue(base.ResolveValue(aa.X(af)), ad);
				ac.a(ad.w());
				af++;
			}
		}

		private void AppendEndTag(string d, TextBuilder aa)
		{
			aa.G("</");
			aa.G(d);
			aa.G(">");
		}

		/// <summary>
		/// Bubble sort in place: over repeated passes, neighbours are swapped whenever Hw returns a
		/// positive value for them.
		/// </summary>
		private void SortNames(StringList d)
		{
			TextBuilder aa = new TextBuilder();
			TextBuilder ab = new TextBuilder();
			int ac = 0;
			while (ac < d.w() - 1)
			{
				int ad = 0;
				while (ad < d.w() - ac - 1)
				{
					aa.B(d.X(ad));
					ab.B(d.X(ad + 1));
					if ((TextBuilder.Hw(aa.w(), ab.w()) > 0))
					{
						d.j(ad, ab.w());
						d.j(ad + 1, aa.w());
					}
					ad++;
				}
				ac++;
			}
		}

		/// <summary>
		/// Bubble sort in which j splits each item into two parts. Items whose first part passes
		/// GJ("") move ahead of others, and two such items are ordered by their second parts via
		/// Hw. Two other items are ordered by FindLast of t("xmlns:", first part), then by their
		/// second parts.
		/// </summary>
		private void SortNamespaceDeclarations(StringList d)
		{
			TextBuilder aa = new TextBuilder();
			TextBuilder ab = new TextBuilder();
			TextBuilder ac = new TextBuilder();
			TextBuilder ad = new TextBuilder();
			TextBuilder ae = new TextBuilder();
			TextBuilder af = new TextBuilder();
			int ag = 0;
			while (ag < d.w() - 1)
			{
				int ah = 0;
				while (ah < d.w() - ag - 1)
				{
					ae.B(d.X(ah));
					af.B(d.X(ah + 1));
					this.j(ae.w(), aa, ab);
					this.j(af.w(), ac, ad);
					if ((((!aa.GJ("") && ac.GJ("")) || (aa.GJ("") && ac.GJ("") && TextBuilder.Hw(ab.w(), ad.w()) > 0))))
					{
						d.j(ah, af.w());
						d.j(ah + 1, ae.w());
					}
					if ((!aa.GJ("") && !ac.GJ("")))
					{
						aa.B(this.FindLast(this.t("xmlns:", aa.w()), true));
						ac.B(this.FindLast(this.t("xmlns:", ac.w()), true));
						if ((TextBuilder.Hw(aa.w(), ac.w()) > 0 || (TextBuilder.Hw(aa.w(), ac.w()) == 0 && TextBuilder.Hw(ab.w(), ad.w()) > 0)))
						{
							d.j(ah, af.w());
							d.j(ah + 1, ae.w());
						}
					}
					ah++;
				}
				ag++;
			}
		}

		/// <summary>
		/// Only &amp;apos;, &amp;quot; and numeric references are decoded. Afterwards '"' becomes
		/// &amp;quot; and IsControlChar characters become hex references, while every other
		/// character passes unchanged. For example, "&amp;#9;" decodes to a tab and is written back
		/// as "&amp;#x9;".
		/// </summary>
		private void EscapeAttributeValue(string d, TextBuilder aa)
		{
			TextBuilder ab = new TextBuilder();
			TextBuilder ac = new TextBuilder();
			aa.a();
			ab.B(d);
			this.DecodeEntities(ab.w(), ac);
			d = ac.w();
			int ad = d.Length;
			int ae = 0;
			while (ae < ad)
			{
				char af = d[ae];
				if (af == '"')
				{
					aa.G("&quot;");
				}
				else
				{
					if (this.IsControlChar(af))
					{
						this.AppendHexReference(aa, af);
					}
					else
					{
						aa.w(af);
					}
				}
				ae++;
			}
		}

		/// <summary>
		/// Adjusts the name list d before sorting, and works differently in exclusive and normal
		/// mode.
		/// </summary>
		private void ResolveNamespaceDeclarations(StringList d)
		{
			ElementNode aa = this.GetLastElement();
			if (this.IsExclusive())
			{
				// The scope recorded in pass 0 for this element's depth supplies the names through
				// G; with no scope, m() is called on d.
				ScopeEntry ab = this.FindScope(this.depth);
				if (ab == null)
				{
					d.m();
				}
				else
				{
					ab.G(d);
				}
				if (this.prefixList.w() > 0)
				{
					TextBuilder ac = new TextBuilder();
					TextBuilder ad = new TextBuilder();
					StringList ae = new StringList();
					base.ApplyToElements(ae);
					StringList af = new StringList();
					int ag = 0;
					while (ag < this.prefixList.w())
					{
						ad.B("");
						ad.G(this.prefixList.X(ag));
						ac.a();
						// "xmlns:#default" is looked up under the replacement key, not under its
						// literal text.
						if ((ad.GJ("xmlns:#default")))
						{
							ad.B("");
						}
						aa.u(ad.w(), ac);
						// When the element gives no value, one is taken from FindLast, but only if
						// the name appears in the ApplyToElements list.
						if ((ac.H() <= 0))
						{
							int ah = ae.u(ad.w());
							if ((ah != -1))
							{
								ac.B(this.FindLast(ad.w(), false));
							}
						}
						// A resolved name is added to d once, recorded in the scope and pushed
						// through UpdateScopes, and its index is noted so it can be removed from
						// prefixList.
						if ((ac.H() > 0))
						{
							if ((d.u(ad.w()) < 0))
							{
								d.a(ad.w());
							}
							af.G(ag);
							if ((this.IsExclusive()))
							{
								ab.w(ad.w());
								this.UpdateScopes(ad.w(), ac.w());
							}
						}
						ag++;
					}
					// prefixList is rebuilt from the entries whose index was not noted, keeping
					// their order.
					if (af.w() > 0)
					{
						StringList ai = new StringList();
						ag = 0;
						while (ag < this.prefixList.w())
						{
							bool flag = false;
							int ah = 0;
							while (ah < af.w())
							{
								if ((af.r(ah) == ag))
								{
									flag = true;
									break;
								}
								ah++;
							}
							if ((!flag))
							{
								ai.a(this.prefixList.X(ag));
							}
							ag++;
						}
						this.prefixList.m();
						ag = 0;
						while (ag < ai.w())
						{
							this.prefixList.a(ai.X(ag));
							ag++;
						}
					}
				}
			}
			else
			{
				// When m() holds, each ApplyToElements name the element lacks is added to it with
				// its FindLast value and appended to d.
				if ((aa.m()))
				{
					StringList ai = new StringList();
					base.ApplyToElements(ai);
					int ag = 0;
					while (ag < ai.w())
					{
						string aj = ai.X(ag);
						TextBuilder ak = new TextBuilder();
						if ((!aa.u(aj, ak)))
						{
							aa.k(aj, this.FindLast(aj, false));
							d.a(aj);
						}
						ag++;
					}
				}
				// Names are blanked rather than removed, so positions stay stable. A name is
				// blanked when the element has no value for it, or when an ancestor declares the
				// same value.
				TextBuilder al = new TextBuilder();
				int ag2 = 0;
				while (ag2 < d.w())
				{
					string aj2 = d.X(ag2);
					if ((!aa.u(aj2, al) || this.IsDeclaredByAncestor(aj2, al.w())))
					{
						d.j(ag2, "");
					}
					ag2++;
				}
			}
		}

		/// <summary>
		/// Reads one reference at index aa. It returns the index just past it, with the character
		/// in ab, or -1 if none is recognized. Hex values above 255 and decimal values above 65535
		/// are rejected. For example, "&amp;#x41;" at 0 yields 'A' and returns 6.
		/// </summary>
		private int DecodeEntity(string d, int aa, TextBuilder ab)
		{
			if ((aa + 5 < d.Length && AlgorithmUriMapper.i(this.w(d, aa, aa + 6), "&apos;")))
			{
				ab.B("'");
				return aa + 6;
			}
			if ((aa + 5 < d.Length && AlgorithmUriMapper.i(this.w(d, aa, aa + 6), "&quot;")))
			{
				ab.B("\"");
				return aa + 6;
			}
			// Fewer than four characters from aa leave no room for a numeric form.
			if (aa + 3 >= d.Length)
			{
				return -1;
			}
			if (AlgorithmUriMapper.i(this.w(d, aa, aa + 3), "&#x"))
			{
				int ac = d.IndexOf(";", aa + 3);
				if (ac < 0)
				{
					return -1;
				}
				int ad = 0;
				for (int ae = aa + 3; ae < ac; ae++)
				{
					char af = d[ae];
					if (((af >= '0' && af <= '9')))
					{
						ad = ad * 16 + (af - '0');
					}
					else
					{
						if (((af >= 'a' && af <= 'f')))
						{
							ad = ad * 16 + (af - 'a' + 10);
						}
						else
						{
							if (((af >= 'A' && af <= 'F')))
							{
								ad = ad * 16 + (af - 'A' + 10);
							}
							else
							{
								return -1;
							}
						}
					}
				}
				if ((ad > 255))
				{
					return -1;
				}
				ab.a();
				ab.w((char)ad);
				return ac + 1;
			}
			if (AlgorithmUriMapper.i(this.w(d, aa, aa + 2), "&#"))
			{
				int ac = d.IndexOf(";", aa + 2);
				if (ac < 0)
				{
					return -1;
				}
				int ad = 0;
				for (int ae = aa + 2; ae < ac; ae++)
				{
					char af = d[ae];
					if (((af >= '0' && af <= '9')))
					{
						ad = ad * 10 + (af - '0');
					}
					else
					{
						return -1;
					}
				}
				if ((ad > 65535))
				{
					return -1;
				}
				ab.a();
				ab.w((char)ad);
				return ac + 1;
			}
			return -1;
		}

		/// <summary>
		/// An unrecognized '&amp;' is copied as is and scanning resumes after it, so every pass
		/// advances. For example, "a&amp;b&amp;#65;" becomes "a&amp;bA".
		/// </summary>
		private void DecodeEntities(string d, TextBuilder aa)
		{
			TextBuilder ab = new TextBuilder();
			while (true)
			{
				int ac = d.IndexOf("&", 0);
				if ((ac < 0))
				{
					aa.G(d);
					break;
				}
				else
				{
					aa.G(d.Substring(0, ac));
					int ad = this.DecodeEntity(d, ac, ab);
					if ((ad < 0))
					{
						aa.G("&");
						d = d.Substring(ac + 1);
					}
					else
					{
						aa.G(ab.w());
						d = d.Substring(ad);
					}
				}
			}
		}

		/// <summary>
		/// Only the low byte is used. Its digits are produced least significant first, then written
		/// in reverse; for example, char 31 gives "&amp;#x1F;".
		/// </summary>
		private void AppendHexReference(TextBuilder d, char aa)
		{
			d.G("&#x");
			StringList ab = new StringList();
			string[] ac = new string[]{"0", "1", "2", "3", "4", "5", "6", "7", "8", "9", "A", "B", "C", "D", "E", "F"};
			int ad = aa & 255;
			while (ad > 0)
			{
				int ae = ad % 16;
				ad /= 16;
				ab.a(ac[ae]);
			}
			for (int af = ab.w() - 1; af >= 0; af--)
			{
				d.G(ab.X(af));
			}
			d.G(";");
		}

		/// <summary>
		/// Writes name pairs from aa with values from ac, skipping blank names, then pairs from ab
		/// with values from ad. The tag always closes with "&gt;" and is never self-closed.
		/// </summary>
		private void AppendStartTag(string d, StringList aa, StringList ab, StringList ac, StringList ad, TextBuilder ae)
		{
			ae.G("<");
			ae.G(d);
			int af = 0;
			while (af < aa.w())
			{
				if (!AlgorithmUriMapper.i(aa.X(af), ""))
				{
					ae.G(" ");
					ae.G(aa.X(af));
					ae.G("=\"");
					ae.G(ac.X(af));
					ae.G("\"");
				}
				af++;
			}
			af = 0;
			while (af < ab.w())
			{
				ae.G(" ");
				ae.G(ab.X(af));
				ae.G("=\"");
				ae.G(ad.X(af));
				ae.G("\"");
				af++;
			}
			ae.G(">");
		}

		/// <summary>
		/// Only the low byte is tested, against 0 to 31 and 127.
		/// </summary>
		private bool IsControlChar(char d)
		{
			int aa = d & 255;
			bool result = aa == 127 || (aa >= 0 && aa <= 31);
			return result;
		}

		/// <summary>
		/// Walks ancestors from the parent outward. The walk stops after the first ancestor whose
		/// m() holds, and that ancestor is still checked. The nearest ancestor with a value for d
		/// decides by comparing it to aa. If the element's own m() holds, the result is false; if
		/// no ancestor has a value, it is true only for an empty aa.
		/// </summary>
		private bool IsDeclaredByAncestor(string d, string aa)
		{
			ElementNode ab = this.GetLastElement();
			if ((ab.m()))
			{
				return false;
			}
			TextBuilder ac = new TextBuilder();
			int ad = this.GetElementCount() - 2;
			bool flag = false;
			for (int ae = ad; ae >= 0; ae--)
			{
				if ((!flag))
				{
					ElementNode af = this.GetElementAt(ae);
					if ((af.m()))
					{
						flag = true;
					}
					if ((af.u(d, ac)))
					{
						return ac.GJ(aa);
					}
				}
				else
				{
					break;
				}
			}
			return ((aa.Length == 0)) ? true : false;
		}

		private bool IsExclusive()
		{
			return (this.writeState == 3 || this.writeState == 2) ? true : false;
		}

		/// <summary>
		/// Searches newest first and returns null when no entry's e() equals d.
		/// </summary>
		private ScopeEntry FindScope(int d)
		{
			int aa = this.scopes.Count - 1;
			while (aa >= 0)
			{
				ScopeEntry ab = (ScopeEntry)this.scopes[aa];
				if ((ab.e() == d))
				{
					return ab;
				}
				aa--;
			}
			return null;
		}

		/// <summary>
		/// Starting after the first scope where k(d) holds, any scope whose e(d) value is non-empty
		/// and differs from aa has N(d) called. Scopes whose Q() is then 0 are removed, walking
		/// backwards so removals do not shift unvisited indexes.
		/// </summary>
		private void UpdateScopes(string d, string aa)
		{
			bool flag = false;
			for (int ab = 0; ab < this.scopes.Count; ab++)
			{
				ScopeEntry ac = (ScopeEntry)this.scopes[ab];
				if ((!flag))
				{
					if ((ac.k(d)))
					{
						flag = true;
					}
				}
				else
				{
					TextBuilder ad = new TextBuilder();
					ac.e(d, ad);
					if ((ad.H() > 0 && !ad.GJ(aa)))
					{
						ac.N(d);
					}
				}
			}
			for (int ab = this.scopes.Count - 1; ab >= 0; ab--)
			{
				ScopeEntry ac = (ScopeEntry)this.scopes[ab];
				if ((ac.Q() == 0))
				{
					this.scopes.RemoveAt(ab);
				}
			}
		}

		/// <summary>
		/// Removes only the newest entry that is the same object.
		/// </summary>
		private void RemoveScope(ScopeEntry d)
		{
			for (int aa = this.scopes.Count - 1; aa >= 0; aa--)
			{
				ScopeEntry ab = (ScopeEntry)this.scopes[aa];
				if ((ab == d))
				{
					this.scopes.RemoveAt(aa);
					break;
				}
			}
		}

		/// <summary>
		/// Runs in pass 0. For kind 1, a scope keyed by depth is added, the depth is passed to the
		/// element's p, and names are added through w: prefixes not yet in scope, plus V names
		/// found in prefixList. For kind 2, the scope found through the element's D() is removed if
		/// its Q() is 0.
		/// </summary>
		private void TrackScope(int d)
		{
			if ((d == 1))
			{
				StringList aa = new StringList();
				ScopeEntry ab = new ScopeEntry();
				this.scopes.Add(ab);
				ScopeEntry ac = (ScopeEntry)CollectionUtil.i(this.scopes);
				ElementNode ad = this.GetLastElement();
				ad.p(this.depth);
				ac.j(this.depth);
				this.CollectPrefixes(ad, aa);
				int ae = 0;
				while (ae < aa.w())
				{
					if ((!this.IsPrefixInScope(aa.X(ae))))
					{
						ac.w(aa.X(ae));
					}
					ae++;
				}
				if (this.prefixList.w() > 0)
				{
					StringList af = new StringList();
					ad.V(af);
					ae = 0;
					while (ae < af.w())
					{
						TextBuilder ag = new TextBuilder();
						ag.B(af.X(ae));
						// The adjusted name is only used for the prefixList lookup; the original
						// name is what gets recorded.
						if ((ag.Gl("")))
						{
							ag.B(this.N(ag.w(), 5));
							if ((ag.Gl(":")))
							{
								ag.B(this.N(ag.w(), 1));
							}
						}
						if ((this.prefixList.u(ag.w()) != -1))
						{
							ac.w(af.X(ae));
						}
						ae++;
					}
				}
				ac.H(ad);
			}
			else
			{
				if ((d == 2))
				{
					ElementNode ad = this.GetLastElement();
					ScopeEntry ac = this.FindScope(ad.D());
					if ((ac.Q() == 0))
					{
						this.RemoveScope(ac);
					}
				}
			}
		}

		/// <summary>
		/// For each C name whose Gh(":") is positive, ":" plus the builder after a(0, position) is
		/// added once. The element's Q() entry is added even when it has no such colon.
		/// </summary>
		private void CollectPrefixes(ElementNode d, StringList aa)
		{
			TextBuilder ab = new TextBuilder();
			TextBuilder ac = new TextBuilder();
			StringList ad = new StringList();
			aa.m();
			int ae = -1;
			d.C(ad);
			int af = 0;
			while (af < ad.w())
			{
				ac.B("");
				ab.B(ad.X(af));
				ae = ab.Gh(":");
				if ((ae > 0))
				{
					ab.a(0, ae);
					ac.G(":");
					ac.G(ab.w());
					if ((aa.u(ac.w()) < 0))
					{
						aa.a(ac.w());
					}
				}
				af++;
			}
			ac.B("");
			ab.B(d.Q());
			ae = ab.Gh(":");
			if ((ae > 0))
			{
				ab.a(0, ae);
				ac.G(":");
				ac.G(ab.w());
			}
			if ((aa.u(ac.w()) < 0))
			{
				aa.a(ac.w());
			}
		}

		/// <summary>
		/// The nearest ancestor scope that lists d decides, by comparing FindFrom(d, index) with
		/// FindLast(d, true); with none, X("", FindLast(d, true)) decides.
		/// </summary>
		private bool IsPrefixInScope(string d)
		{
			int aa = this.GetElementCount() - 2;
			while (aa >= 0)
			{
				ElementNode ab = this.GetElementAt(aa);
				ScopeEntry ac = this.FindScope(ab.D());
				if ((ac != null && ac.k(d)))
				{
					TextBuilder ad = new TextBuilder();
					ad.B(this.FindFrom(d, aa));
					return ad.GJ(this.FindLast(d, true));
				}
				aa--;
			}
			if ((this.X("", this.FindLast(d, true))))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Dispatches on node kind: 1 start tag, 2 end tag, 5 processing instruction, 3 raw text, 0
		/// text, 6 through FormatCData, and 4 only when indent is on. Other kinds are ignored.
		/// depth is counted before the pass check so both passes number elements alike.
		/// </summary>
		protected internal override void WriteNode(int d, string aa, string ab, string ac, string ad)
		{
			if ((d == 1))
			{
				this.depth++;
			}
			// In pass 0 nothing is written; only scopes change.
			if ((this.IsExclusive() && this.pass == 0))
			{
				this.TrackScope(d);
				return ;
			}
			if ((d == 1))
			{
				StringList ae = new StringList();
				StringList af = new StringList();
				StringList ag = new StringList();
				StringList ah = new StringList();
				TextBuilder ai = new TextBuilder();
				this.CollectAttributes(ae, af, ag, ah);
				this.AppendStartTag(ac, ae, af, ag, ah, ai);
				this.WriteOutput(d, ai.w());
				return ;
			}
			if ((d == 2))
			{
				TextBuilder ai = new TextBuilder();
				this.AppendEndTag(ad, ai);
				this.WriteOutput(d, ai.w());
				return ;
			}
			if ((d == 5))
			{
				TextBuilder aj = new TextBuilder();
				aj.B(this.NormalizeProcessingInstruction(aa));
				// Instructions passing Ga("xml version"), and those that normalize to nothing, are
				// dropped.
				if ((aj.Ga("xml version")))
				{
					return ;
				}
				if ((aj.H() == 0))
				{
					return ;
				}
				this.WriteOutput(d, aj.w());
				return ;
			}
			if ((d == 3))
			{
				if ((this.writeState == 1 || this.writeState == 3 || this.writeState == 5))
				{
					this.WriteOutput(d, aa);
				}
				return ;
			}
			if ((d == 0))
			{
				this.WriteOutput(d, this.FormatText(aa));
				return ;
			}
			if ((d == 6))
			{
				this.WriteOutput(d, this.FormatCData(ab, ac, aa));
				return ;
			}
			if ((d == 4))
			{
				if ((this.indent))
				{
					this.WriteOutput(d, this.FormatText(aa));
				}
				return ;
			}
		}

		/// <summary>
		/// In exclusive mode, the first call moves to pass 1, resets depth and calls G and a
		/// instead of finishing. The second call returns to pass 0, clears scopes and finishes
		/// through the base.
		/// </summary>
		protected internal override void ResetDocument()
		{
			if ((this.IsExclusive()))
			{
				if ((this.pass == 0))
				{
					this.pass = 1;
					this.depth = 0;
					((ParserBase)this).G();
					base.a();
				}
				else
				{
					this.pass = 0;
					this.depth = 0;
					this.scopes.Clear();
					base.ResetDocument();
				}
				return ;
			}
			base.ResetDocument();
		}

		/// <summary>
		/// Top-level kind 3 or 5 output is preceded by "\n" once anything has been written, and
		/// sets pendingNewline. Other output flushes a pending "\n" before its first non-empty
		/// string. For example, two top-level instructions followed by a start tag reach p
		/// separated by two "\n".
		/// </summary>
		protected internal override void WriteOutput(int d, string aa)
		{
			if ((!((d != 5 && d != 3) || this.GetElementCount() != 0)))
			{
				if ((this.hasOutput))
				{
					this.p("\n");
				}
				this.p(aa);
				this.pendingNewline = true;
			}
			else
			{
				if ((this.pendingNewline && aa.Length > 0))
				{
					this.p("\n");
					this.pendingNewline = false;
				}
				this.p(aa);
			}
			if ((!this.hasOutput && aa.Length > 0))
			{
				this.hasOutput = true;
			}
		}
	}
}
