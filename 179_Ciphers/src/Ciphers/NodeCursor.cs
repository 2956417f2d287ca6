/*
 * Holds a tree of nodes and resolves token paths into a single node. Each node has a name set,
 * attribute segments and a doubly linked child list. Navigate consumes one token per level,
 * handling two special tokens, a colon prefix resolved through Lookup up the parent chain, and a
 * bracket filter by position, attribute or position from the end, then recurses into the result.
 * Children are linked through links.High (next sibling) and the inherited context field (previous
 * sibling), while items and the inherited version count track membership. A child joins its
 * parent's list only through Attach; the child constructor only records the parent.
 */
using System;
using System.Collections;
using MelmeTro.core.j2cs;

namespace Ciphers {
	internal sealed class NodeCursor : EncodedRecord {
		internal MelmeTro.core.j2cs.JavaVector Children;
		/// <summary>
		/// Grows together with base.version in InsertAfter and serves as the duplicate check there.
		/// </summary>
		internal MelmeTro.core.j2cs.JavaVector items = new MelmeTro.core.j2cs.JavaVector();
		internal MelmeTro.core.j2cs.JavaVector Segments;
		private NodeCursor firstChild;
		private NodeCursor lastChild;
		/// <summary>
		/// Reset to null by every change of the child list in InsertAfter and Prepend.
		/// </summary>
		internal MelmeTro.core.j2cs.JavaVector Pending = null;
		internal MelmeTro.core.j2cs.ByteBuffer buffer = new MelmeTro.core.j2cs.ByteBuffer(16);
		internal int Depth;
		internal int Index;
		internal int Start;
		internal int Mark;
		internal int End;
		private bool isRoot;
		internal object tag = null;
		/// <summary>
		/// Low holds the parent and High the next sibling; the previous sibling lives in the
		/// inherited context field.
		/// </summary>
		private CertificateSlot.RangePair links;
		internal FeedParser State = null;
		/// <summary>
		/// Builds a root with fresh vectors and name set and no parent, so the recursion in Render
		/// and Lookup stops here.
		/// </summary>
		public NodeCursor() 
		{
			Children = new MelmeTro.core.j2cs.JavaVector();
			Segments = new MelmeTro.core.j2cs.JavaVector();
			base.state = new NameSet();
			this.isRoot = true;
		}

		/// <summary>
		/// The vectors and name set are shared by reference. The parent is recorded, but the node
		/// is not put in the parent's child list; Attach does that.
		/// </summary>
		internal NodeCursor(NodeCursor parent, NameSet names, MelmeTro.core.j2cs.JavaVector segments, MelmeTro.core.j2cs.JavaVector children, int depth, int start, FeedParser parser, int end) 
		{
			links.Low = parent;
			base.state = names;
			this.isRoot = false;
			Segments = segments;
			Children = children;
			Depth = depth;
			Start = start;
			End = end;
			State = parser;
		}
		/// <summary>
		/// Gives null when the name set's Alias is not a string.
		/// </summary>
		public string GetLabel() 
		{
			System.Collections.IEnumerable label =
				base.state.Alias;
			return label as string;
		}
		/// <summary>
		/// Builds the path recursively as the parent's rendering, a separator, then this label; the
		/// root starts from a fixed string.
		/// </summary>
		public string Render() 
		{
			string path = (links.Low == null) ? StringTable.DecodeString(1115147799, 5, null) : links.Low.Render();
			return ConfigWriter.ConcatThree<string, string, string>(path, EncodedRecord.DecodeString(null, 2130587909, 7, 0), this.GetLabel(), 429, 'ǖ') as string;
		}
		public NodeCursor GetParent() 
		{
			object parent = links.Low;
			return (NodeCursor)(parent);
		}
		/// <summary>
		/// The number of attached children, raised once per new child in InsertAfter.
		/// </summary>
		public int GetCount() 
		{
			int count = base.version;
			return count;
		}
		/// <summary>
		/// Returns the stored value of the first entry whose label or stored value equals name;
		/// otherwise the parent is asked, so the nearest ancestor wins and the root falls back to a
		/// fixed string.
		/// </summary>
		public string Lookup(string name) 
		{
			for (int c = 0; c < Children.Size(); c++) 
			{
				CertificateEntry entry = (CertificateEntry)(Children.Get(c));
				if (PrimeSieve.StringEquals<string, string>(entry.GetLabel(), name, 719, '˅')
					|| PrimeSieve.StringEquals<string, string>(entry.GetStoredValue(), name, 777, '̃'))
				{
					return entry.GetStoredValue();
				}
			}
			return (links.Low == null) ? StringTable.DecodeString(1115147797, 7, null) : links.Low.Lookup(name);
		}

		/// <summary>
		/// self is true only for the first token, which must describe this node itself rather than
		/// a child. Any failing step returns null.
		/// </summary>
		public NodeCursor Navigate(TokenEnumerator tokens, bool self) 
		{
			NodeCursor found = null;
			string token = tokens.NextToken() as string;
			// The first special token stays on this node; the second moves to the parent, or stays
			// here when self.
			if (PrimeSieve.StringEquals<string, string>(token, StringTable.DecodeString(1115147791, 8, null), 709, 'ˏ'))
			{
				found = this;
			}
			else if (PrimeSieve.StringEquals<string, string>(token, EncodedRecord.DecodeString(null, 2130590461, 0, 0), 750, 'ˤ'))
			{
				found = self ? this : links.Low;
			}
			else
			{
				string filter = StringTable.DecodeString(1115147796, 6, null);
				// A bracket splits the token into the filter inside the brackets and the name
				// before them.
				int i = CryptoUtil.IndexOfChar<string>(token, '[', 'ƕ', 386);
				if (i > -1)
				{
					int close = ConfigurationForm.FindCharIndex<string>(token, ']', i, 882, 789);
					filter = CipherHelpers.NormalizeName<string>(MelmeTro.core.j2cs.Converter.GetSubstring(token, i + 1, close), 285, 301);
					token = CipherHelpers.NormalizeName<string>(MelmeTro.core.j2cs.Converter.GetSubstring(token, 0, i), 312, 264);
				}
				// A colon prefix is resolved through Lookup and joined to the local name, adding
				// the separator only when it is missing. An empty resolution fails the step.
				i = CryptoUtil.IndexOfChar<string>(token, ':', 'Ɗ', 413);
				if (i != -1)
				{
					string prefix = Lookup(CipherHelpers.NormalizeName<string>(MelmeTro.core.j2cs.Converter.GetSubstring(token, 0, i), 470, 486));
					if (prefix.Length == 0)
						return null;
					if (!Matcher.EndsWithText<string, string>(prefix, EncodedRecord.DecodeString(null, 2130587907, 1, 2), 'ȭ', 606))
						prefix = DirectoryScanner.ConcatPaths<string, string>(prefix, EncodedRecord.DecodeString(null, 2130587907, 1, 5), 'ͅ', 784);
					token = DirectoryScanner.ConcatPaths<string, string>(prefix, CipherHelpers.NormalizeName<string>(MelmeTro.core.j2cs.Converter.GetSubstring(token, i + 1), 454, 502), '\u0082', 215);
				}
				if (self && !Matches(token))
					return null;

				// With no filter, or no children to filter, selection is by name alone.
				if (filter.Length <= 0 || firstChild == null)
				{
					found = self ? this : FindChild(token);
				}
				else if (IsDigits(filter))
				{
					// Position is 1-based and counted among same-named children. For children A,
					// B, A with token A and filter 2, the first A brings it to 1 and the second A
					// to 0 and is chosen. A value above the child count fails early, and the self
					// step accepts only 1.
					int position = ParseNumber(filter);
					if (position < 1 || position > base.version)
						return null;
					if (self)
					{
						if (position != 1)
							return null;
						found = this;
					}
					else
					{
						for (NodeCursor child = firstChild; child != null; child = child.links.High)
						{
							if (child.Matches(token) && --position == 0)
							{
								found = child;
								break;
							}
						}
					}
				}
				else if (TextMatcher.TextMatch<string, string>(filter, StringDecoder.DecodeString(657490766, typeof(MelmeTro.core.j2cs.JavaVector), 4), 961, 916))
				{
					string attributeName;
					string attributeValue = StringTable.DecodeString(1115147799, 5, null);
					// The attribute name starts at index 1; with no '=' after it, only the name is
					// taken and the value keeps its default.
					i = ConfigurationForm.FindCharIndex<string>(filter, '=', 1, 818, 853);
					if (i <= 1)
					{
						attributeName = CipherHelpers.NormalizeName<string>(MelmeTro.core.j2cs.Converter.GetSubstring(filter, 1), 706, 754);
					}
					else
					{
						attributeName = CipherHelpers.NormalizeName<string>(MelmeTro.core.j2cs.Converter.GetSubstring(filter, 1, i), 488, 472);
						i++;
						int last = filter.Length - 1;
						char quote = PrivateKeyDecoder.ReadCharAt<string>(filter, last, 463, 'ƃ');
						// Repeats of the final quote character are skipped from both ends, so the
						// value is the text between the quotes.
						if (quote == '"' || quote == '\'')
						{
							while (i <= last && PrivateKeyDecoder.ReadCharAt<string>(filter, i, 365, 'ġ') == quote)
								i++;
							while (last >= i && PrivateKeyDecoder.ReadCharAt<string>(filter, last, 862, '̒') == quote)
								last--;
						}
						attributeValue = CipherHelpers.NormalizeName<string>(MelmeTro.core.j2cs.Converter.GetSubstring(filter, i, last + 1), 179, 131);
					}
					if (self)
					{
						if (!Accepts(attributeName, attributeValue))
							return null;
						found = this;
					}
					else
					{
						for (NodeCursor child = firstChild; child != null; child = child.links.High)
						{
							if (child.Matches(token) && child.Accepts(attributeName, attributeValue))
							{
								found = child;
								break;
							}
						}
					}
				}
				else if (TextMatcher.TextMatch<string, string>(filter, StringResolver.DecodeString(null, 5, null, 985242068), 752, 677))
				{
					int skip = 0;
					// Walks backward from the last child. An optional '-n' skips n matches, so
					// '-1' picks the second-to-last match and a bare '-' picks the last; a
					// non-numeric offset fails.
					i = CryptoUtil.IndexOfChar<string>(filter, '-', 'ʫ', 700);
					if (i > -1)
					{
						string offset = CipherHelpers.NormalizeName<string>(MelmeTro.core.j2cs.Converter.GetSubstring(filter, i + 1), 398, 446);
						if (!IsDigits(offset))
							return null;
						skip = ParseNumber(offset);
					}
					for (NodeCursor child = lastChild; child != null; child = child.context as NodeCursor)
					{
						if (child.Matches(token))
						{
							if (skip == 0)
							{
								found = child;
								break;
							}
							skip--;
						}
					}
				}
				else
				{
					return null;
				}
			}
			// After the last token the node is returned as is; otherwise the next token is
			// resolved among its children.
			if (!tokens.HasMoreTokens() || found == null)
				return found;
			return found.Navigate(tokens, false);
		}
		/// <summary>
		/// An empty name or one fixed string matches any node; other names are checked by the name
		/// set.
		/// </summary>
		public bool Matches(string name) 
		{
			bool check = false;
			if (name.Length != 0)
			{
				check = !PrimeSieve.StringEquals<string, string>(name, CertificateSlot.ResolveString(15L, 6, 417224044), 229, 'ï');
			}
			if (check) 
			{
				return base.state.MatchesName(name);
			}
			return true;
		}
		/// <summary>
		/// An empty string counts as digits.
		/// </summary>
		private static bool IsDigits(string text) 
		{
			for (int c = 0; c < text.Length; c++) 
			{
				if (!TrailerEncoder.IsDigitCheck(PrivateKeyDecoder.ReadCharAt<string>(text, c, 134, 'Ê'), 978, 969))
					return false;
			}
			return true;
		}
		/// <summary>
		/// Accumulates decimal digits, so "42" gives 4*10+2; callers check IsDigits first.
		/// </summary>
		private static int ParseNumber(string text) 
		{
			int value = 0;
			for (int e = 0; e < text.Length; e++) 
			{
				value = value * 10 + (PrivateKeyDecoder.ReadCharAt<string>(text, e, 777, 'ͅ') - 48);
			}
			return value;
		}
		/// <summary>
		/// Splits an optional prefix at the first colon. With a non-empty prefix, only segments
		/// carrying that prefix are compared, and a match needs both name and value equal.
		/// </summary>
		public bool Accepts(string name, string value) 
		{
			string prefix = StringTable.DecodeString(1115147799, 5, null);
			int colon = CryptoUtil.IndexOfChar<string>(name, ':', '\u0083', 148);
			if (colon >= 0)
			{
				prefix = MelmeTro.core.j2cs.Converter.GetSubstring(name, 0, colon);
				name = MelmeTro.core.j2cs.Converter.GetSubstring(name, colon + 1);
			}
			for (int i = 0; i < Segments.Size(); i++) 
			{
				ItemInfo item = (ItemInfo)Segments.ElementAt(i);
				if (prefix.Length > 0 && !PrimeSieve.StringEquals<string, string>(item.GetPrefix(), prefix, 239, 'å'))
					continue;
				if (PrimeSieve.StringEquals<string, string>(item.GetName(), name, 277, 'ğ')
					&& PrimeSieve.StringEquals<string, string>(item.GetValue(), value, 465, 'Ǜ'))
					return true;
			}
			return false;
		}
		
		/// <summary>
		/// Appends after the current last child. The parent link is set even when the child is
		/// already attached and stays in place.
		/// </summary>
		public void Attach(NodeCursor child) 
		{
			child.links.Low = this;
			InsertAfter(lastChild, child);
		}
		private void InsertAfter(NodeCursor previous, NodeCursor node) 
		{
			// A node already in items is skipped before the count is increased, so it is not
			// solrolin twice.
			if (Sha224Core.IndexOfItem<System.Collections.ArrayList, object>(items, node, 'Á', 145) != -1)
				return;
			items.Add(node);
			base.version++;
			// Splicing needs a non-empty list and a previous node; otherwise the node goes to the
			// front, which for an empty list also makes it the last child.
			if (firstChild != null && lastChild != null && previous != null)
			{
				NodeCursor next = previous.links.High;
				previous.links.High = node;
				node.context = previous;
				node.links.High = next;
				if (next == null)
					lastChild = node;
				Pending = null;
			}
			else
			{
				Prepend(node);
			}
		}
		private void Prepend(NodeCursor node) 
		{
			if (firstChild != null)
			{
				node.links.High = firstChild;
				firstChild.context = node;
				firstChild = node;
			}
			else
			{
				lastChild = node;
				firstChild = node;
				node.links.High = null;
				node.context = null;
			}
			Pending = null;
		}
		/// <summary>
		/// Returns the first child in list order whose name matches, or null.
		/// </summary>
		public NodeCursor FindChild(string name) 
		{
			for (NodeCursor child = firstChild; child != null; child = child.links.High)
			{
				if (child.Matches(name))
					return child;
			}
			return null;
		}
		[System.Security.SecuritySafeCritical] 
		internal static nint Allocate(int size, int checkA, char checkB) 
		{
			// The caller owns this unmanaged block and must release it with Marshal.FreeHGlobal.
			nint memory = System.Runtime.InteropServices.Marshal.AllocHGlobal(size);
			return memory;
		}
	
		/// <summary>
		/// A zero-based walk along next-sibling links, so index 2 gives the third child. An index
		/// past the end gives null, and a negative index gives the first child.
		/// </summary>
		public NodeCursor ChildAt(int index) 
		{
			NodeCursor child = firstChild;
			while (index-- > 0 && child != null)
			{
				child = child.links.High;
			}
			return child;
		}

		public string GetValue() 
		{
			// Converts the byte buffer's contents to a string.
			object value = ResourceBlob.ConvertToString<object>(buffer, 'ʔ', 747);
			return (string)value;
		}

		public override object Clone() 
		{
			// Shallow copy: the clone holds the same vector, buffer, name set and node references
			// as the original, so changes through either are seen by both.
			object copy = MemberwiseClone();
			return copy;
		}
		[System.Security.SecuritySafeCritical] 
		static NodeCursor() 
		{
			// Runs once, before the type is first used.
			ResourceProvider.RegisterResourceResolver();
		}

		[System.Security.SecuritySafeCritical]
		internal static string Describe<T0>(T0 exception, short left, int right) where T0 : System.Exception 
		{
			// Only the message is returned, without the exception's type or stack trace.
			return exception.Message;
		}
	}
}
