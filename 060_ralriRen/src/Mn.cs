/*
 * Writes a normalized text form of an XML node stream: start tags with sorted namespace
 * declarations and attributes, normalized text and processing instructions, end tags, and line
 * breaks around top-level nodes. Nodes arrive through u from the base class, which keeps the
 * element stack that H, k, U and c read. In modes 2 and 3 the stream is handled in two passes. The
 * first pass writes nothing and records, per element index, which namespace prefixes each element
 * uses. mF then switches to the second pass, which writes output and reads those records back
 * through elementIndex. Other modes write in a single pass, and all output from u goes through WO.
 */
namespace ralriRen
{
	internal sealed class Mn : Mx
	{
		/// <summary>
		/// Selects the output rules: 2 and 3 make IsExclusive true, and 1, 3 and 5 let node type 3
		/// through in u.
		/// </summary>
		private int mode;

		/// <summary>
		/// Set after a node of type 5 or 3 is written at depth zero, so that WO puts the next
		/// non-empty write on a new line.
		/// </summary>
		private bool afterTopLevelNode;

		/// <summary>
		/// Becomes true at the first non-empty write; a top-level type 5 or 3 node gets a leading
		/// newline only once something has been written.
		/// </summary>
		private bool hasOutput;

		/// <summary>
		/// Node type 4 is written only while this is true.
		/// </summary>
		private bool keepWhitespace;

		/// <summary>
		/// When true, CR LF and lone CR become LF in text and processing instructions; Reset turns
		/// it on.
		/// </summary>
		private bool normalizeLineBreaks;

		/// <summary>
		/// Used in exclusive modes only: 0 while scopes are being recorded and 1 while output is
		/// written; mF moves between them.
		/// </summary>
		private int pass;

		/// <summary>
		/// Counts start elements. u increments it in both passes and mF zeroes it between them, so
		/// the nth element of the second pass finds the scope recorded for the nth element of the
		/// first.
		/// </summary>
		private int elementIndex;

		/// <summary>
		/// Prefixes that exclusive mode still renders. FilterNamespaces removes each one once it
		/// has been added to an element, so later elements do not declare it again.
		/// </summary>
		private HT inclusivePrefixes = new HT();

		/// <summary>
		/// MM scopes recorded during the first pass, at most one per start element, searched newest
		/// first.
		/// </summary>
		private Vl namespaceScopes = new Vl();

		public Mn(object source, object target) : base(source, target)
		{
			Reset();
		}

		public void q(int value)
		{
			mode = value;
			// base.d is the base-class member, not this class's d, which sets normalizeLineBreaks.
			base.d(IsExclusive());
		}

		public void M(string value)
		{
			R(value);
		}

		public void T(string value)
		{
			// Clearing first means a null or empty value leaves no inclusive prefixes.
			inclusivePrefixes.w();
			if (value != null && ((VE)this).s(value) != 0)
			{
				L(value, " ", inclusivePrefixes);
			}
		}

		public void e(bool value)
		{
			keepWhitespace = value;
		}

		public void d(bool value)
		{
			normalizeLineBreaks = value;
		}

		/// <summary>
		/// Restores defaults; inclusivePrefixes is not cleared here, only by T.
		/// </summary>
		private void Reset()
		{
			mode = 0;
			afterTopLevelNode = false;
			hasOutput = false;
			pass = 0;
			elementIndex = 0;
			namespaceScopes.Clear();
			keepWhitespace = false;
			normalizeLineBreaks = true;
		}

		/// <summary>
		/// Returns text after line-break normalization, after decoding of the references
		/// DecodeEntity accepts and, at depth zero, after dropping leading characters that Cw
		/// accepts. At depth zero, text made only of such characters yields "". For example,
		/// "a\r\nb\rc" becomes "a\nb\nc" when normalizeLineBreaks is on.
		/// </summary>
		private string NormalizeText(string text)
		{
			string result;
			int i;
			Hu normalized = new Hu();
			if (normalizeLineBreaks)
			{
				for (i = 0; i < ((VE)this).s(text); i = i + 1)
				{
					char chr = text[i];
					if (chr == '\r')
					{
						// A CR followed by LF is skipped so that only the LF is kept; a lone CR is
						// turned into LF below.
						if (i + 1 < ((VE)this).s(text) && text[i + 1] == '\n')
						{
							continue;
						}
						chr = '\n';
					}
					normalized.f(chr);
				}
				text = normalized.d();
			}
			Hu decoded = new Hu();
			DecodeEntities(text, decoded);
			text = decoded.d();
			// H() is zero only outside every element, so this trimming applies to text between
			// top-level nodes.
			if (H() == 0)
			{
				for (i = 0; i < ((VE)this).s(text) && Cw(text[i]); i = i + 1)
				{
				}
				if (i >= ((VE)this).s(text))
				{
					result = "";
					return result;
				}
				else
				{
					text = Jx.A(text, i);
				}
			}
			Hu escaped = new Hu();
			// Any CR still present, which happens when normalization is off, is dropped, so CR LF
			// reaches the output as LF.
			for (i = 0; i < ((VE)this).s(text); i = i + 1)
			{
				char chr1 = text[i];
				if (chr1 == '\r')
				{
					escaped.g("");
				}
				else
				{
					escaped.f(chr1);
				}
			}
			((MA)this).A.M(escaped.d());
			// The result is routed through the base class's shared A buffer and read back from it.
			result = ((MA)this).A.d();
			return result;
		}

		/// <summary>
		/// Rewrites a processing instruction with a state machine. States 0 and 1 skip everything
		/// before "&lt;" and "?", state 2 skips whitespace after "&lt;?", state 3 copies the
		/// target, state 5 collapses a whitespace run, state 4 copies the text after a line break
		/// as it is, state 6 follows a "?", and state 7 ends copying after "&gt;". For example,
		/// "&lt;?  pi   data ?&gt;" becomes "&lt;?pi data?&gt;": the run before "data" becomes one
		/// space and the one before "?" is dropped.
		/// </summary>
		private string FormatProcessingInstruction(string text)
		{
			Hu output = new Hu();
			int state = 0;
			for (int j = 0; j < ((VE)this).s(text); j = j + 1)
			{
				char chr = text[j];
				switch (state)
				{
					case 0:
					{
						if (chr == '<')
						{
							output.f(chr);
							state = 1;
							break;
						}
						else
						{
							break;
						}
					}
					case 1:
					{
						if (chr == '?')
						{
							output.f(chr);
							state = 2;
							break;
						}
						else
						{
							break;
						}
					}
					case 2:
					{
						if (Cw(chr))
						{
							break;
						}
						output.f(chr);
						if (chr == '?')
						{
							state = 6;
						}
						else
						{
							state = 3;
						}
						break;
					}
					case 3:
					{
						if (chr == '\r')
						{
							// A CR with no LF after it becomes one LF when normalizing. A CR LF
							// pair becomes LF, or stays CR LF when not normalizing, and j skips
							// the LF.
							if (((VE)this).s(text) <= j + 1 || text[j + 1] != '\n')
							{
								output.f((normalizeLineBreaks ? '\n' : chr));
							}
							else
							{
								if (!normalizeLineBreaks)
								{
									output.g("\r\n");
								}
								else
								{
									output.f('\n');
								}
								j = j + 1;
							}
							state = 4;
							break;
						}
						else if (chr != '\n')
						{
							// Whitespace is not written yet; state 5 decides whether it becomes
							// one space or vanishes before "?".
							if (Cw(chr))
							{
								state = 5;
								break;
							}
							else
							{
								output.f(chr);
								break;
							}
						}
						else
						{
							output.f(chr);
							state = 4;
							break;
						}
					}
					// After a line break, everything up to the next "?" is copied without
					// collapsing whitespace.
					case 4:
					{
						output.f(chr);
						if (chr == '?')
						{
							state = 6;
							break;
						}
						else
						{
							break;
						}
					}
					case 5:
					{
						if (Cw(chr))
						{
							break;
						}
						if (chr != '?')
						{
							output.f(' ');
							output.f(chr);
							state = 3;
							break;
						}
						else
						{
							output.f(chr);
							state = 6;
							break;
						}
					}
					case 6:
					{
						output.f(chr);
						if (chr == '>')
						{
							// State 7 has no case, so every character after ">" is dropped.
							state = 7;
							break;
						}
						else
						{
							// A "?" not followed by ">" returns to the target rules, so whitespace
							// is collapsed again.
							state = 3;
							break;
						}
					}
				}
			}
			((MA)this).A.M(output.d());
			string result = ((MA)this).A.d();
			return result;
		}

		/// <summary>
		/// Builds the text for node type 6. When kind matches the marker tested below, only name is
		/// kept, with &amp;, &lt; and &gt; escaped; otherwise text is appended to name.
		/// </summary>
		private string FormatSection(string sectionType, string sectionText, string text)
		{
			Hu output = new Hu();
			output.M(sectionText);
			if (L(sectionType, "EVDEFEN"))
			{
				// & is replaced first so that the & inside the later &lt; and &gt; is not escaped
				// again.
				output.d("&", "&amp;");
				output.d("<", "&lt;");
				output.d(">", "&gt;");
			}
			else
			{
				output.M(text);
			}
			((MA)this).A.M(output.d());
			string result = ((MA)this).A.d();
			return result;
		}

		/// <summary>
		/// Fills four lists for AppendStartTag: the current element's namespace names and attribute
		/// names, filtered and sorted, with their escaped values at the same indexes. A name that
		/// FilterNamespaces replaced with "" gets a "" value so that the lists stay aligned.
		/// </summary>
		private void CollectAttributes(HT namespaceNames, HT attributeNames, HT namespaceValues, HT attributeValues)
		{
			Hu escaped = new Hu();
			Mk current = k();
			current.L(namespaceNames);
			current.P(attributeNames);
			FilterNamespaces(namespaceNames);
			SortNamespaces(namespaceNames);
			SortAttributes(attributeNames);
			for (int i = 0; i < namespaceNames.d(); i = i + 1)
			{
				if (L(namespaceNames.v(i), ""))
				{
					namespaceValues.y("");
				}
				else
				{
					// The value is the declaration visible from the current element, because c
					// searches from the top of the stack.
					EscapeAttribute(c(namespaceNames.v(i), true), escaped);
					namespaceValues.y(escaped.d());
				}
			}
			for (int i1 = 0; i1 < attributeNames.d(); i1 = i1 + 1)
			{
				EscapeAttribute(base.J(attributeNames.v(i1)), escaped);
				attributeValues.y(escaped.d());
			}
		}

		private void AppendEndTag(string name, Hu output)
		{
			output.g("</");
			output.g(name);
			output.g(">");
		}

		/// <summary>
		/// Bubble sort ordered by B. first and second hold copies because names.A overwrites the
		/// slots being swapped. Equal neighbours are swapped too, which has no visible effect.
		/// </summary>
		private void SortNamespaces(HT names)
		{
			Hu first = new Hu();
			Hu second = new Hu();
			for (int i = 0; i < names.d() - 1; i = i + 1)
			{
				for (int j = 0; j < names.d() - i - 1; j = j + 1)
				{
					first.M(names.v(j));
					second.M(names.v(j + 1));
					if (((VE)this).B(first.d(), second.d()) >= 0)
					{
						names.A(j, second.d());
						names.A(j + 1, first.d());
					}
				}
			}
		}

		/// <summary>
		/// Bubble sort of attribute names, using the parts U writes into the prefix and local
		/// buffers. Names with an empty prefix come first and are ordered by local part. Two
		/// prefixed names are ordered by the namespace value their declaration resolves to, then by
		/// local part.
		/// </summary>
		private void SortAttributes(HT names)
		{
			Hu firstPrefix = new Hu();
			Hu firstLocal = new Hu();
			Hu secondPrefix = new Hu();
			Hu secondLocal = new Hu();
			Hu firstName = new Hu();
			Hu secondName = new Hu();
			for (int i = 0; i < names.d() - 1; i = i + 1)
			{
				for (int j = 0; j < names.d() - i - 1; j = j + 1)
				{
					firstName.M(names.v(j));
					secondName.M(names.v(j + 1));
					U(firstName.d(), firstPrefix, firstLocal);
					U(secondName.d(), secondPrefix, secondLocal);
					// Swaps when the first name has a prefix and the second has none, or when
					// neither has one and the first local part is not less than the second. Two
					// prefixed names never swap here.
					if (!((firstPrefix.y("") || !secondPrefix.y("")) && (!firstPrefix.y("") || !secondPrefix.y("") || ((VE)this).B(firstLocal.d(), secondLocal.d()) < 0)))
					{
						names.A(j, secondName.d());
						names.A(j + 1, firstName.d());
					}
					// A pair in which either prefix is empty was fully decided above.
					if (firstPrefix.y("") || secondPrefix.y(""))
					{
						continue;
					}
					// Each prefix is replaced by what c finds for base.T("xmlns:", prefix), so two
					// prefixed names are compared by namespace value, not by prefix text.
					firstPrefix.M(c(base.T("xmlns:", firstPrefix.d()), true));
					secondPrefix.M(c(base.T("xmlns:", secondPrefix.d()), true));
					// Swaps unless the first namespace value is lower, or the two values are equal
					// and the first local part is not greater.
					if (!(((VE)this).B(firstPrefix.d(), secondPrefix.d()) <= 0 && (((VE)this).B(firstPrefix.d(), secondPrefix.d()) != 0 || ((VE)this).B(firstLocal.d(), secondLocal.d()) <= 0)))
					{
						names.A(j, secondName.d());
						names.A(j + 1, firstName.d());
					}
				}
			}
		}

		/// <summary>
		/// Writes value into output after decoding references. A double quote becomes &amp;quot;
		/// and each character that IsControlChar accepts becomes a hex reference, so a tab becomes
		/// &amp;#x9;. Other characters are copied.
		/// </summary>
		private void EscapeAttribute(string value, Hu output)
		{
			Hu source = new Hu();
			Hu decoded = new Hu();
			// Clearing output lets CollectAttributes reuse one buffer for every value.
			output.e();
			source.M(value);
			DecodeEntities(source.d(), decoded);
			value = decoded.d();
			for (int i = 0; i < ((VE)this).s(value); i = i + 1)
			{
				char chr = value[i];
				if (chr != '\"')
				{
					if (!IsControlChar(chr))
					{
						output.f(chr);
					}
					else
					{
						AppendHexReference(output, chr);
					}
				}
				else
				{
					output.g("&quot;");
				}
			}
		}

		/// <summary>
		/// Reduces names, the current element's namespace names, to those to be rendered on it. In
		/// exclusive mode the list is replaced by what this element's first-pass scope holds, plus
		/// inclusive prefixes found on the element or its ancestors. In other modes, entries are
		/// blanked to "" in place rather than removed.
		/// </summary>
		private void FilterNamespaces(HT names)
		{
			Mk current = k();
			if (IsExclusive())
			{
				// u has already incremented elementIndex for this element, matching the index
				// TrackScope stored.
				MM scope = FindScopeByIndex(elementIndex);
				if (scope == null)
				{
					// No scope was kept for this element, so only inclusive prefixes added below
					// are rendered.
					names.w();
				}
				else
				{
					scope.e(names);
				}
				if (inclusivePrefixes.d() > 0)
				{
					Hu value = new Hu();
					Hu name = new Hu();
					HT visible = new HT();
					k(visible);
					HT added = new HT();
					for (int i = 0; i < inclusivePrefixes.d(); i = i + 1)
					{
						name.M("");
						name.g(inclusivePrefixes.v(i));
						value.e();
						current.n(name.d(), value);
						// A prefix the current element declares with a non-empty value is added.
						// Otherwise a declaration visible on an ancestor is looked up with c,
						// which skips the current element.
						if (value.n() > 0 && names.n(name.d()) < 0)
						{
							names.y(name.d());
							added.f(i);
						}
						else
						{
							int position = visible.n(name.d());
							if (position != -1)
							{
								value.M(c(name.d(), false));
								if (value.n() > 0 && names.n(name.d()) < 0)
								{
									names.y(name.d());
									added.f(i);
								}
							}
						}
					}
					// Added prefixes are dropped from inclusivePrefixes so that later elements do
					// not declare them again.
					if (added.d() > 0)
					{
						HT remaining = new HT();
						for (int j = 0; j < inclusivePrefixes.d(); j = j + 1)
						{
							bool found = false;
							for (int m = 0; m < added.d(); m = m + 1)
							{
								if (added.c(m) != j)
								{
									continue;
								}
								found = true;
								break;
							}
							if (!found)
							{
								remaining.y(inclusivePrefixes.v(j));
							}
						}
						inclusivePrefixes.w();
						for (int l = 0; l < remaining.d(); l = l + 1)
						{
							inclusivePrefixes.y(remaining.v(l));
						}
					}
				}
			}
			else
			{
				// When current.q() holds, prefixes visible on ancestors but not declared here are
				// written to the current element with w and added to names, so they are rendered
				// on this element.
				if (current.q())
				{
					HT visible = new HT();
					k(visible);
					for (int m = 0; m < visible.d(); m = m + 1)
					{
						string prefix = visible.v(m);
						Hu declared = new Hu();
						if (!current.n(prefix, declared))
						{
							current.w(prefix, c(prefix, false));
							names.y(prefix);
						}
					}
				}
				Hu value = new Hu();
				for (int n = 0; n < names.d(); n = n + 1)
				{
					string name = names.v(n);
					// A name is blanked when the element has no value for it or when
					// IsDeclaredInScope reports it as already in effect.
					if (!current.n(name, value) || IsDeclaredInScope(name, value.d()))
					{
						names.A(n, "");
					}
				}
			}
		}

		/// <summary>
		/// Decodes one reference at start into entity and returns the index just past it, or -1.
		/// Only &amp;apos;, &amp;quot;, &amp;#x hex and &amp;# decimal forms are decoded, and codes
		/// above 255 are refused. For example, "&amp;#x41;" at 0 gives "A" and returns 6, while
		/// "&amp;amp;" and "&amp;#x100;" return -1.
		/// </summary>
		private int DecodeEntity(string text, int start, Hu entity)
		{
			int end;
			int code;
			int index;
			char chr;
			int result;
			// start+5 must fall inside text before the six-character forms are compared.
			if (start + 5 >= ((VE)this).s(text) || !B(s(text, start, start + 6), "&apos;"))
			{
				if (start + 5 >= ((VE)this).s(text) || !B(s(text, start, start + 6), "&quot;"))
				{
					if (start + 3 >= ((VE)this).s(text))
					{
						result = -1;
						return result;
					}
					else if (B(s(text, start, start + 3), "&#x"))
					{
						end = J(text, ";", start + 3);
						if (end < 0)
						{
							result = -1;
						}
						else
						{
							code = 0;
							index = start + 3;
							while (index < end)
							{
								chr = text[index];
								if (chr >= '0' && chr <= '9')
								{
									code = code * 16 + chr - 48;
								}
								else if (chr < 'a' || chr > 'f')
								{
									if (chr < 'A' || chr > 'F')
									{
										result = -1;
										return result;
									}
									else
									{
										// Upper-case A to F count as 10 to 15, as the lower-case
										// letters do below.
										code = code * 16 + chr - 65 + 10;
									}
								}
								else
								{
									code = code * 16 + chr - 97 + 10;
								}
								index = index + 1;
							}
							if (code > 255)
							{
								result = -1;
							}
							else
							{
								entity.e();
								entity.f((char)code);
								result = end + 1;
							}
						}
						return result;
					}
					else if (!B(s(text, start, start + 2), "&#"))
					{
						result = -1;
						return result;
					}
					else
					{
						end = J(text, ";", start + 2);
						if (end < 0)
						{
							result = -1;
						}
						else
						{
							code = 0;
							index = start + 2;
							while (index < end)
							{
								chr = text[index];
								if (chr >= '0' && chr <= '9')
								{
									code = code * 10 + chr - 48;
									index = index + 1;
								}
								else
								{
									result = -1;
									return result;
								}
							}
							if (code > 255)
							{
								result = -1;
							}
							else
							{
								entity.e();
								entity.f((char)code);
								result = end + 1;
							}
						}
						return result;
					}
				}
				else
				{
					entity.M("\"");
					result = start + 6;
					return result;
				}
			}
			else
			{
				entity.M("\'");
				result = start + 6;
				return result;
			}
		}

		/// <summary>
		/// Copies text into output, replacing each reference that DecodeEntity accepts. An
		/// unaccepted &amp; is copied as it is and the scan resumes after it, so a&amp;quot;b&amp;x
		/// yields a"b&amp;x.
		/// </summary>
		private void DecodeEntities(string text, Hu output)
		{
			Hu entity = new Hu();
			while (true)
			{
				int position = J(text, "&", 0);
				if (position < 0)
				{
					output.g(text);
					break;
				}
				else
				{
					output.g(s(text, 0, position));
					int end = DecodeEntity(text, position, entity);
					if (end >= 0)
					{
						output.g(entity.d());
						text = R(text, end);
					}
					else
					{
						output.g("&");
						text = R(text, position + 1);
					}
				}
			}
		}

		/// <summary>
		/// Writes &amp;#x, the upper-case hex digits of the character's low byte, and a closing ;.
		/// Digits are collected least significant first and written in reverse: 31 gives F and then
		/// 1, written as &amp;#x1F;.
		/// </summary>
		private void AppendHexReference(Hu output, char chr)
		{
			output.g("&#x");
			HT digits = new HT();
			string[] digitTable = new string[] { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9", "A", "B", "C", "D", "E", "F" };
			string[] hexDigits = digitTable;
			int remaining = chr & 255;
			while (remaining > 0)
			{
				int digit = remaining % 16;
				remaining = remaining / 16;
				digits.y(hexDigits[digit]);
			}
			for (int j = digits.d() - 1; j >= 0; j = j - 1)
			{
				output.g(digits.v(j));
			}
			output.g(";");
		}

		private void AppendStartTag(string name, HT namespaceNames, HT attributeNames, HT namespaceValues, HT attributeValues, Hu output)
		{
			// Writes <name, then each namespace entry that is not "" and every attribute as
			// name="value" in list order, then >. Values are written as given, so they must
			// already be escaped.
			output.g("<");
			output.g(name);
			for (int i = 0; i < namespaceNames.d(); i = i + 1)
			{
				if (B(namespaceNames.v(i), ""))
				{
					continue;
				}
				output.g(" ");
				output.g(namespaceNames.v(i));
				output.g("=\"");
				output.g(namespaceValues.v(i));
				output.g("\"");
			}
			for (int i1 = 0; i1 < attributeNames.d(); i1 = i1 + 1)
			{
				output.g(" ");
				output.g(attributeNames.v(i1));
				output.g("=\"");
				output.g(attributeValues.v(i1));
				output.g("\"");
			}
			output.g(">");
		}

		/// <summary>
		/// Accepts codes 0 to 31 and 127 of the character's low byte.
		/// </summary>
		private bool IsControlChar(char chr)
		{
			int code = chr & 255;
			return (code == 127 || code < 32 && code >= 0 ? true : false);
		}

		/// <summary>
		/// Tells FilterNamespaces whether declaring name with value adds nothing. The nearest
		/// ancestor that declares name decides by value equality, and the walk stops after the
		/// first ancestor whose q() holds. With no such ancestor, only an empty value counts as
		/// declared. When the current element's own q() holds, the result is false.
		/// </summary>
		private bool IsDeclaredInScope(string name, string value)
		{
			bool declared;
			Mk current = k();
			if (current.q())
			{
				declared = false;
			}
			else
			{
				Hu scopeValue = new Hu();
				bool reachedRoot = false;
				for (int i = H() - 2; i >= 0; i = i - 1)
				{
					if (reachedRoot)
					{
						break;
					}
					Mk ancestor = U(i);
					if (ancestor.q())
					{
						reachedRoot = true;
					}
					if (ancestor.n(name, scopeValue))
					{
						declared = scopeValue.y(value);
						return declared;
					}
				}
				if (((VE)this).s(value) == 0)
				{
					declared = true;
				}
				else
				{
					declared = false;
				}
			}
			return declared;
		}

		/// <summary>
		/// Modes 2 and 3 select the two-pass flow in u and mF.
		/// </summary>
		private bool IsExclusive()
		{
			bool exclusive;
			exclusive = (mode == 3 ? true : mode == 2);
			return exclusive;
		}

		/// <summary>
		/// Matches by reference, newest scope first, and returns null when the element has no
		/// scope.
		/// </summary>
		private MM FindScopeByElement(Mk element)
		{
			MM found;
			for (int i = namespaceScopes.v() - 1; i >= 0; i = i - 1)
			{
				MM scope = (MM)namespaceScopes.J(i);
				if (scope.s() != element)
				{
					continue;
				}
				found = scope;
				return found;
			}
			found = null;
			return found;
		}

		/// <summary>
		/// Matches the element index that TrackScope stored, and returns null when no scope with
		/// that index was kept.
		/// </summary>
		private MM FindScopeByIndex(int index)
		{
			MM found;
			for (int i = namespaceScopes.v() - 1; i >= 0; i = i - 1)
			{
				MM scope = (MM)namespaceScopes.J(i);
				if (scope.v() != index)
				{
					continue;
				}
				found = scope;
				return found;
			}
			found = null;
			return found;
		}

		/// <summary>
		/// Removes only the newest entry that holds this exact scope.
		/// </summary>
		private void RemoveScope(MM scope)
		{
			for (int i = namespaceScopes.v() - 1; i >= 0; i = i - 1)
			{
				if ((MM)namespaceScopes.J(i) != scope)
				{
					continue;
				}
				namespaceScopes.n(i);
				return;
			}
		}

		/// <summary>
		/// First-pass handler. On a start element it records a scope with the element and its
		/// index, holding the used prefixes that no ancestor has already rendered plus the
		/// declarations that match an inclusive prefix. On an end element it drops the scope when
		/// scope.e() is zero, so the second pass finds no scope for that element.
		/// </summary>
		private void TrackScope(int nodeType)
		{
			HT usedPrefixes;
			MM scope;
			Mk current;
			int i;
			HT declaredNames;
			Hu prefix;
			if (nodeType == 1)
			{
				usedPrefixes = new HT();
				scope = new MM();
				namespaceScopes.Add(scope);
				// Reading from the end of namespaceScopes returns the scope just added.
				scope = (MM)namespaceScopes.x();
				current = k();
				scope.c(current);
				scope.B(elementIndex);
				CollectUsedPrefixes(current, usedPrefixes);
				for (i = 0; i < usedPrefixes.d(); i = i + 1)
				{
					if (IsPrefixAlreadyRendered(usedPrefixes.v(i)))
					{
						continue;
					}
					scope.o(usedPrefixes.v(i));
				}
				if (inclusivePrefixes.d() > 0)
				{
					declaredNames = new HT();
					current.L(declaredNames);
					for (i = 0; i < declaredNames.d(); i = i + 1)
					{
						prefix = new Hu();
						prefix.M(declaredNames.v(i));
						// The declared name is trimmed with R before it is looked up in
						// inclusivePrefixes.
						if (prefix.P(""))
						{
							prefix.M(R(prefix.d(), 5));
							if (prefix.P(":"))
							{
								prefix.M(R(prefix.d(), 1));
							}
						}
						if (inclusivePrefixes.n(prefix.d()) == -1)
						{
							continue;
						}
						scope.o(declaredNames.v(i));
					}
				}
			}
			else if (nodeType == 2)
			{
				current = k();
				scope = FindScopeByElement(current);
				if (scope.e() == 0)
				{
					RemoveScope(scope);
				}
			}
		}

		/// <summary>
		/// Fills prefixes, without duplicates, with one key beginning with ":" per prefixed
		/// attribute name and one key for the element name. An unprefixed attribute adds nothing,
		/// while an unprefixed element adds the empty key.
		/// </summary>
		private void CollectUsedPrefixes(Mk element, HT prefixes)
		{
			Hu name = new Hu();
			Hu prefix = new Hu();
			HT attributeNames = new HT();
			prefixes.w();
			int separator = -1;
			element.P(attributeNames);
			for (int i = 0; i < attributeNames.d(); i = i + 1)
			{
				prefix.M("");
				name.M(attributeNames.v(i));
				separator = name.q(":");
				// A colon at position 0, or no colon at all, means there is no prefix.
				if (separator <= 0)
				{
					continue;
				}
				name.A(0, separator);
				prefix.g(":");
				prefix.g(name.d());
				if (prefixes.n(prefix.d()) >= 0)
				{
					continue;
				}
				prefixes.y(prefix.d());
			}
			prefix.M("");
			name.M(element.v());
			separator = name.q(":");
			if (separator > 0)
			{
				name.A(0, separator);
				prefix.g(":");
				prefix.g(name.d());
			}
			if (prefixes.n(prefix.d()) < 0)
			{
				prefixes.y(prefix.d());
			}
		}

		/// <summary>
		/// The nearest ancestor whose scope lists prefix decides: the prefix counts as rendered
		/// when the value v finds from that ancestor downward equals the value visible now. With no
		/// such ancestor, a prefix whose current value is empty counts as rendered.
		/// </summary>
		private bool IsPrefixAlreadyRendered(string prefix)
		{
			bool rendered;
			for (int i = H() - 2; i >= 0; i = i - 1)
			{
				Mk ancestor = U(i);
				MM scope = FindScopeByElement(ancestor);
				if (scope == null || !scope.v(prefix))
				{
					continue;
				}
				Hu renderedValue = new Hu();
				renderedValue.M(v(prefix, i));
				rendered = renderedValue.y(c(prefix, true));
				return rendered;
			}
			if (L("", c(prefix, true)))
			{
				rendered = true;
			}
			else
			{
				rendered = false;
			}
			return rendered;
		}

		/// <summary>
		/// Entry point for each node forwarded by Mx.r. In single-pass modes, and in the second
		/// exclusive pass, node types are dispatched as follows: 1 start tag, 2 end tag, 5
		/// processing instruction, 3 only in modes 1, 3 and 5, 0 normalized text, 6 FormatSection,
		/// and 4 only with keepWhitespace. During the first exclusive pass nothing is written;
		/// TrackScope records scopes instead.
		/// </summary>
		protected override internal void u(int nodeType, string text, string kind, string name, string closingName)
		{
			if (nodeType == 1)
			{
				// Counted before the pass check so that both passes number elements the same way.
				elementIndex++;
			}
			if (!IsExclusive() || pass != 0)
			{
				if (nodeType != 1)
				{
					if (nodeType != 2)
					{
						if (nodeType != 5)
						{
							if (nodeType != 3)
							{
								if (nodeType != 0)
								{
									if (nodeType != 6)
									{
										if (nodeType == 4 && keepWhitespace)
										{
											WO(nodeType, NormalizeText(text));
										}
									}
									else
									{
										WO(nodeType, FormatSection(kind, name, text));
									}
								}
								else
								{
									WO(nodeType, NormalizeText(text));
								}
							}
							else if (mode == 1 || mode == 3 || mode == 5)
							{
								WO(nodeType, text);
							}
						}
						else
						{
							Hu instruction = new Hu();
							instruction.M(FormatProcessingInstruction(text));
							// An instruction for which w("xml version") holds is not written, and
							// nothing is written when formatting left the instruction empty.
							if (!instruction.w("xml version"))
							{
								if (instruction.n() == 0)
								{
									return;
								}
								else
								{
									WO(nodeType, instruction.d());
								}
							}
						}
					}
					else
					{
						Hu endTag = new Hu();
						// closingName, not name, supplies the end-tag text.
						AppendEndTag(closingName, endTag);
						WO(nodeType, endTag.d());
					}
				}
				else
				{
					HT namespaceNames = new HT();
					HT attributeNames = new HT();
					HT namespaceValues = new HT();
					HT attributeValues = new HT();
					Hu startTag = new Hu();
					CollectAttributes(namespaceNames, attributeNames, namespaceValues, attributeValues);
					AppendStartTag(name, namespaceNames, attributeNames, namespaceValues, attributeValues, startTag);
					WO(nodeType, startTag.d());
				}
			}
			else
			{
				TrackScope(nodeType);
			}
		}

		/// <summary>
		/// In exclusive mode the first call ends the recording pass: pass becomes 1, elementIndex
		/// restarts, and v and P are called without the base mF. The next call clears the scopes,
		/// returns to pass 0 and runs the base mF. Other modes go straight to the base.
		/// </summary>
		protected override internal void mF()
		{
			if (!IsExclusive())
			{
				base.mF();
			}
			else if (pass != 0)
			{
				pass = 0;
				elementIndex = 0;
				namespaceScopes.Clear();
				base.mF();
			}
			else
			{
				pass = 1;
				elementIndex = 0;
				v();
				P();
			}
		}

		/// <summary>
		/// Adds line breaks around top-level nodes. A type 5 or 3 node at depth zero is preceded by
		/// a newline once anything has been written, and it makes the next non-empty write start on
		/// a new line. For example, a processing instruction before the root gets no leading
		/// newline, but the root start tag after it does.
		/// </summary>
		protected override internal void WO(int nodeType, string text)
		{
			if ((nodeType == 5 || nodeType == 3) && H() == 0)
			{
				if (hasOutput)
				{
					g("\n");
				}
				g(text);
				afterTopLevelNode = true;
			}
			else
			{
				if (afterTopLevelNode && ((VE)this).s(text) > 0)
				{
					g("\n");
					afterTopLevelNode = false;
				}
				g(text);
			}
			if (!hasOutput && ((VE)this).s(text) > 0)
			{
				hasOutput = true;
			}
		}
	}
}
