/*
 * A tree node that walks a sequence of path tokens through its child nodes, one step per call to
 * Parsing, which then recurses into the node it picked. Each step can stay on this node, move to
 * the parent, or pick a child by name. A name may carry a prefix before ':' that ResolvePath maps
 * through the children pairs of this node and its ancestors. It may also carry a bracketed
 * predicate that selects by position, by attribute or by count back from the last child. Children
 * form a doubly linked list: headChild is the first, SecondaryBuffer the last, and PrimaryBuffer
 * the parent that Attach sets.
 */
using System;
using System.Collections;
using MelmeTro.core;
using MelmeTro.core.j2cs;
namespace Codec
{
	internal sealed class ParseNode : AbstractRecord
	{
		/// <summary>
		/// Builds a root node: it is marked closed, has a fresh ProviderNames as its state item,
		/// and gets empty pair and value vectors.
		/// </summary>
		public ParseNode()
		{
			state = new ListViewHelper2.PendingItem ();
			names = new JavaVector ();
			buffer = new ByteBuffer (16);
			data = null;
			reader = null;
			children = new JavaVector ();
			values = new JavaVector ();
			ProviderNames provider = new ProviderNames ();
			state.Item = provider;
			IsClosed = true;
		}

		/// <summary>
		/// Builds a node under a parent. It keeps the caller's vectors as they are rather than
		/// copying them, so later changes to those vectors show through this node.
		/// </summary>
		internal ParseNode(ParseNode parent, ProviderNames provider, JavaVector valueList, 
				JavaVector childList, int start, int first, ConfigSettingReader settingReader, 
				int nodeFlags)
		{
			state = new ListViewHelper2.PendingItem ();
			names = new JavaVector ();
			buffer = new ByteBuffer (16);
			data = null;
			reader = null;
			PrimaryBuffer = parent;
			state.Item = provider;
			IsClosed = false;
			values = valueList;
			children = childList;
			startIndex = start;
			firstChild = first;
			flags = nodeFlags;
			reader = settingReader;
		}

		public string GetText()
		{
			string text = state.Item.Label;
			return text;
		}

		/// <summary>
		/// Recurses up to the root, then on the way back down joins each parent's text, a separator
		/// and this node's label.
		/// </summary>
		public string Evaluate()
		{
			string s;
			if(PrimaryBuffer == null)
				s = StringResolver.Decode(8, typeof(ByteAccumulator), 2007796672, null);
			else
				s = PrimaryBuffer.Evaluate();
			return CodecProcessor.ConcatText<string, string, string>(s, CollectionVisitor.DecodeString(1539191354, 8, 8, '¿'), GetText(), 434, 396) as string;
		}

		public ParseNode GetParent()
		{
			return PrimaryBuffer as ParseNode;
		}

		public int GetCount()
		{
			int count = state.Index;
			return count;
		}

		/// <summary>
		/// Returns the name of the first NameValuePair whose value or name matches prefix through
		/// EqualityChecker. If none matches, it asks the parent, and the root falls back to a
		/// decoded default.
		/// </summary>
		public string ResolvePath(string prefix)
		{
			for(int i = 0; i < children.Size(); i++)
			{
				NameValuePair pair = (NameValuePair)children.Get(i);
				if(EqualityChecker.Ⴀ<string, string>(pair.GetValue(), prefix, 492, 404)
					|| EqualityChecker.Ⴀ<string, string>(pair.GetName(), prefix, 859, 803))
					return pair.GetName();
			}

			if(PrimaryBuffer != null)
				return PrimaryBuffer.ResolvePath(prefix);
			else
				return StringResolver.Decode(2, typeof(CountHelper), 2007796682, prefix);
		}

		/// <summary>
		/// When UriDisabled is true, the token is tested against this node itself rather than its
		/// children, and the result is this node. Every later step runs with UriDisabled false.
		/// </summary>
		public ParseNode Parsing(StringTokenEnumerator tokens, bool UriDisabled)
		{
			ParseNode node = null;
			string token = tokens.ReadNextToken() as string;
			if(EqualityChecker.Ⴀ<string, string>(token, CollectionVisitor.DecodeString(1539191420, 8, 0, 'ø'), 877, 789))
				node = this;
			else if(EqualityChecker.Ⴀ<string, string>(token, MelmeTro.core.ConfigSetting.Ⴅ(4, 233234281, typeof(ByteTransformerBase)), 821, 845))
				node = PrimaryBuffer as ParseNode;
			else
			{
				int index = 0;
				int end = 0;
				string predicate = StringResolver.Decode(4, typeof(FormattingHelpers), 2007796684, null);
				// Splits a trailing "[...]" off the token: the text between the brackets becomes
				// the predicate, and the part before '[' stays as the name.
				if((index = ExtendedMainForm.IndexOfChar<string>(token, '[', 953, 922)) > -1)
				{
					end = ResourceLoader2.IndexOfChar<string>(token, ']', index, 704, '˰');
					predicate = ServiceStatusMonitor.TransformString<string>(MelmeTro.core.j2cs.Converter.GetSubstring(token, index + 1, end), 277, 'ĩ');
					token = ServiceStatusMonitor.TransformString<string>(MelmeTro.core.j2cs.Converter.GetSubstring(token, 0, index), 767, '˃');
				}

				if((index = ExtendedMainForm.IndexOfChar<string>(token, ':', 686, 653)) != -1)
				{
					string ns = ResolvePath(ServiceStatusMonitor.TransformString<string>(MelmeTro.core.j2cs.Converter.GetSubstring(token, 0, index), 208, 'ì'));
					if(Block120.Ⴄ<string>(ns, 591, 604) == 0)
						return null;
					if(!RoleGuard.EndsWithText<string, string>(ns, CollectionVisitor.DecodeString(1539191345, 12, 3, 'w'), 204, 'à'))
						ns = StreamWriter.JoinStrings<string, string>(ns, CollectionVisitor.DecodeString(1539191351, 14, 5, '\u0094'), 125, 31) as string;
					token = StreamWriter.JoinStrings<string, string>(ns, ServiceStatusMonitor.TransformString<string>(MelmeTro.core.j2cs.Converter.GetSubstring(token, index + 1), 493, 'Ǒ'), 918, 1012) as string;
				}

				// This node-name check only applies in self-test mode; child matching happens
				// inside each predicate branch.
				if(Block120.Ⴄ<string>(token, 739, 752) > 0 && UriDisabled && !IsMatch(token))
					return null;

				if(Block120.Ⴄ<string>(predicate, 821, 806) <= 0 || headChild == null)
				{
					if(!UriDisabled)
					{
						node = headChild;
						while(node != null && !node.IsMatch(token))
							node = node.nextSibling;
					}
				}
				else if(IsNumeric(predicate))
				{
					index = ParseNumber(predicate);
					// Positions are one-based and bounded by state.Index, the child count kept by
					// InsertAfter.
					if(index < 1 || index > state.Index)
						return null;

					if(UriDisabled)
					{
						if(index != 1)
							return null;
					}
					else
					{
						// Counts down only on matching children. For "2" the walk stops at the
						// second child that matches the token, and it ends at null if fewer
						// children match.
						node = headChild;
						while(node != null)
						{
							if(node.IsMatch(token))
								index--;
							if(index == 0)
								break;
							node = node.nextSibling;
						}
					}
				}
				else if(StringEquality.Ⴓ<string, string>(predicate, AssemblyLoader.DecodeSecondary('§', 695925556, 1, 12), 436, 432))
				{
					string attribName = StringResolver.Decode(8, typeof(ChunkWriter), 2007796672, null);
					string attribValue = StringResolver.Decode(1, typeof(ListInserter), 2007796681, null);
					// The first predicate character is skipped. If '=' is absent or sits at index
					// 1, the rest of the predicate is taken as the attribute name and the default
					// value is kept.
					if((index = ResourceLoader2.IndexOfChar<string>(predicate, '=', 1, 600, 'ɨ')) <= 1)
					{
						attribName = ServiceStatusMonitor.TransformString<string>(MelmeTro.core.j2cs.Converter.GetSubstring(predicate, 1), 1018, 'φ');
					}
					else
					{
						attribName = ServiceStatusMonitor.TransformString<string>(MelmeTro.core.j2cs.Converter.GetSubstring(predicate, 1, index), 530, 'Ȯ');
						index++;
						end = Block120.Ⴄ<string>(predicate, 238, 253) - 1;
						// Strips matching runs of the same quote at both ends. For a
						// seven-character predicate with '=' at 3 and quotes at 4 and 6, the name
						// is chars 1..2, index moves from 4 to 5, end moves from 6 to 5, and the
						// value is char 5.
						char quote = RegexPattern.GetCharAt<string>(predicate, end, 233, 210);
						if(quote == '"' || quote == '\'')
						{
							while(index <= end && RegexPattern.GetCharAt<string>(predicate, index, 973, 1014) == quote)
								index++;
						}

						quote = RegexPattern.GetCharAt<string>(predicate, end, 990, 997);
						if(quote == '"' || quote == '\'')
						{
							while(end >= index && RegexPattern.GetCharAt<string>(predicate, end, 624, 587) == quote)
								end--;
						}

						attribValue = ServiceStatusMonitor.TransformString<string>(MelmeTro.core.j2cs.Converter.GetSubstring(predicate, index, end + 1), 845, 'ͱ');
					}

					if(UriDisabled)
					{
						if(!Matches(attribName, attribValue))
							return null;
					}
					else
					{
						node = headChild;
						while(node != null && !(node.IsMatch(token) && node.Matches(attribName, attribValue)))
							node = node.nextSibling;
					}
				}
				else if(StringEquality.Ⴓ<string, string>(predicate, ErrorFormatter.Ⴈ(5, 1143085542, null, 3), 895, 891))
				{
					end = 0;
					// An optional "-n" after the predicate sets how many matches to skip
					// backwards. For example, 1 picks the second-to-last matching child.
					if((index = ExtendedMainForm.IndexOfChar<string>(predicate, '-', 655, 684)) > -1)
					{
						string offset = ServiceStatusMonitor.TransformString<string>(MelmeTro.core.j2cs.Converter.GetSubstring(predicate, index + 1), 280, 'Ĥ');
						if(!IsNumeric(offset))
							return null;
						end = ParseNumber(offset);
					}

					// Walks backwards from the last child, following the previousSibling links.
					node = SecondaryBuffer;
					while(node != null)
					{
						if(node.IsMatch(token))
						{
							if(end == 0)
								break;
							end--;
						}
						node = node.previousSibling;
					}
				}
				else
				{
					return null;
				}
			}

			if(UriDisabled)
				node = this;

			// Stops when the tokens run out or nothing matched. Otherwise the chosen node handles
			// the remaining tokens.
			if(!tokens.HasRemainingToken() || node == null)
				return node;
			return node.Parsing(tokens, false);
		}

		/// <summary>
		/// Accepts a name that Block120.Ⴄ gives zero for, or one equal to a fixed decoded string.
		/// Anything else is judged by the provider's MatchesName.
		/// </summary>
		public bool IsMatch(string name)
		{
			if(Block120.Ⴄ<string>(name, 311, 292) == 0
				|| EqualityChecker.Ⴀ<string, string>(name, NumberHelper.Ⴅ(8, 6, 1108394526), 848, 808))
				return true;
			return state.Item.MatchesName(name);
		}

		private static bool IsNumeric(string s)
		{
			for(int i = 0; i < Block120.Ⴄ<string>(s, 691, 672); i++)
				if(!RecordStore.ListHelper(RegexPattern.GetCharAt<string>(s, i, 707, 760), 136, 'ÿ'))
					return false;

			return true;
		}

		/// <summary>
		/// Builds the value in base ten from character codes minus 48; "42" gives 4, then 42.
		/// Callers check IsNumeric first.
		/// </summary>
		private static int ParseNumber(string s)
		{
			int i = 0;
			for(int j = 0; j < Block120.Ⴄ<string>(s, 472, 459); j++)
				i = i * 10 + (RegexPattern.GetCharAt<string>(s, j, 696, 643) - 48);

			return i;
		}

		/// <summary>
		/// A prefix before ':' in name is split off. An entry in values matches when its three
		/// accessors compare equal to prefix, name and value through EqualityChecker. The prefix
		/// test is dropped when Block120.Ⴄ gives zero or less for it.
		/// </summary>
		public bool Matches(string name, string value)
		{
			string prefix = StringResolver.Decode(8, typeof(RecordFrame), 2007796672, value);
			int colonLocation = ExtendedMainForm.IndexOfChar<string>(name, ':', 831, 796);
			if(colonLocation >= 0)
			{
				prefix = MelmeTro.core.j2cs.Converter.GetSubstring(name, 0, colonLocation);
				name = MelmeTro.core.j2cs.Converter.GetSubstring(name, colonLocation + 1);
			}

			bool flag = false;
			for(int i = 0; i < values.Size(); i++)
			{
				ErrorFormatter entry = (ErrorFormatter)values.ElementAt(i);
				if((Block120.Ⴄ<string>(prefix, 803, 816) <= 0 || EqualityChecker.Ⴀ<string, string>(entry.ႳႳ(), prefix, 608, 536))
					&& EqualityChecker.Ⴀ<string, string>(entry.ႳႷ(), name, 55, 79)
					&& EqualityChecker.Ⴀ<string, string>(entry.ႳႥ(), value, 565, 589))
				{
					flag = true;
					break;
				}
			}

			return flag;
		}

		/// <summary>
		/// Passing the current last child makes the new child go to the end of the list.
		/// </summary>
		public void Attach(ParseNode child)
		{
			child.PrimaryBuffer = this;
			InsertAfter(SecondaryBuffer, child);
		}

		private void InsertAfter(ParseNode after, ParseNode child)
		{
			// The child count rises only when the JavaVector.Ⴅ lookup of the child in names yields
			// -1.
			if(MelmeTro.core.j2cs.JavaVector.Ⴅ<object, System.Collections.ArrayList>(names, child, 270, 'ś') == -1)
				state.Index = state.Index + 1;

			if(headChild != null && after != null)
			{
				ParseNode next = after.nextSibling;
				after.nextSibling = child;
				child.previousSibling = after;
				child.nextSibling = next;
				// Splicing after the last child makes the new child the last one.
				if(next == null)
					SecondaryBuffer = child;
			}
			else
			{
				AppendChild(child);
			}
		}

		/// <summary>
		/// On a non-empty list this puts the child at the front and leaves SecondaryBuffer
		/// unchanged. On an empty list the child becomes both first and last.
		/// </summary>
		private void AppendChild(ParseNode child)
		{
			if(headChild != null)
			{
				child.nextSibling = headChild;
				headChild.previousSibling = child;
				headChild = child;
			} else
			{
				SecondaryBuffer = child;
				headChild = child;
				child.nextSibling = null;
				child.previousSibling = null;
			}
		}

		public ParseNode FindChild(string name)
		{
			ParseNode child = this.headChild;
			while(child != null)
			{
				if(child.IsMatch(name))
					return child;
				child = child.nextSibling;
			}
			return null;
		}

		/// <summary>
		/// Counts from zero: index 0, or any negative index, returns headChild, and walking past
		/// the end returns null.
		/// </summary>
		public ParseNode GetChildAt(int index)
		{
			ParseNode child = headChild;
			while(index-- > 0)
			{
				if(child != null)
					child = child.nextSibling;
				else
					return null;
			}

			return child;
		}

		public string ToText()
		{
			return DecodeException.Ⴅ<object>(buffer, 'ˬ', 'ʰ') as string;
		}

		/// <summary>
		/// A member-wise copy shares the vectors, parent, sibling links and state with the source
		/// node.
		/// </summary>
		public override object Clone()
		{
			return MemberwiseClone();
		}

		/// <summary>
		/// Holds NameValuePair items that ResolvePath searches.
		/// </summary>
		internal JavaVector children;
		/// <summary>
		/// Holds ErrorFormatter entries that Matches compares.
		/// </summary>
		internal JavaVector values;
		internal JavaVector names;
		internal ByteBuffer buffer;
		internal int startIndex;
		internal int endIndex;
		internal int firstChild;
		internal int position;
		internal int flags;
		internal object data;
		internal ConfigSettingReader reader;
		private ParseNode previousSibling;
		private ParseNode nextSibling;
		/// <summary>
		/// Its Item supplies the label and name matching, and its Index holds the child count.
		/// </summary>
		private ListViewHelper2.PendingItem state;
		private ParseNode headChild;
		/// <summary>
		/// Runs PacketCodec.RegisterResourceResolver once, before the type is first used.
		/// </summary>
		static ParseNode()
		{
			PacketCodec.RegisterResourceResolver();
		}

		internal sealed class NodeState
		{
			internal bool isActive;
			internal string label;
			internal int depth;

			internal NodeState()
			{
			}
		}
	}
}
