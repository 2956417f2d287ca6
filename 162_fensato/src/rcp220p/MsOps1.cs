/*
 * Builds and queries a tree of named nodes, plus small regex, byte and string helpers and a
 * renderer that walks the tree. TLS nodes keep children in a doubly linked sibling chain with a
 * count and a lazily built child list. Each node carries a TLc name record that its name matching
 * relies on. TLS.x resolves one path step with an optional prefix and a filter such as [n],
 * [@name=value] or [last()-k], then continues on the node it finds while the TXX reports more. TLQ
 * renders a node by calling the TSz renderer stored in each child's cgl, so the tree must be built
 * and those renderers attached before th or ta runs.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Text.RegularExpressions;

namespace rcp220p
{
	class TLc
	{
		public TLc()
		{
			H = "";
			F = "";
			W = "";
			j = "";
		}

		public TLc(string a_defaultNamespace)
		{
			H = a_defaultNamespace;
			F = "";
			W = "";
			j = a_defaultNamespace;
		}

		public TLc(string a_prefix, string a_nsURI, string a_nsPrefix, string a_defaultNamespace)
		{
			H = a_nsURI;
			F = a_prefix;
			W = a_nsPrefix;
			j = a_defaultNamespace;
		}

		/// <summary>
		/// Joins W and H with a single "/": W "urn:x" and H "a" give "urn:x/a", W "urn:x/" gives
		/// "urn:x/a", and an empty W gives just "a".
		/// </summary>
		public string P()
		{
			string l_qualName = H;
			if ((W.Length > 0) && (!W.EndsWith("/")))
				l_qualName = "/" + l_qualName;
			l_qualName = W + l_qualName;
			return l_qualName;
		}

		/// <summary>
		/// Matches when any of three TQP.N tests passes: against j, against H, and then with the
		/// argument first against the composed P().
		/// </summary>
		public bool m(string a_name)
		{
			return TQP.N(j,a_name) || TQP.N(H,a_name) || TQP.N(a_name,P());
		}

		// Local name
		public string H;
		// Prefix
		public string F;
		// Namespace URI
		public string W;
		// Default namespace
		public string j;
	}

	// -------------------------------------------------------------------------

	class TLS : TiL
	{
		public TLS()
		{
			C = new TXc();
			cge = new TXc();
			systemNamespace = new TLc();
			mine = true;
		}

		/// <summary>
		/// The arguments reach TLc in the order (a_nsUri, a_nsPrefix, a_prefix, a_uri), so F gets
		/// a_nsUri, H gets a_nsPrefix, W gets a_prefix and j gets a_uri, which is what D() later
		/// returns.
		/// </summary>
		public TLS(TLS a_parent,string a_prefix,string a_uri,string a_nsUri,string a_nsPrefix,TXc a_children,TXc a_attributes,int a_lineNumber,int a_streamLength,TLK a_value,int a_level)
		{
			this.parent = a_parent;
			systemNamespace = new TLc(a_nsUri,a_nsPrefix,a_prefix,a_uri);
			mine = true;

			cge = a_children;
			C = a_attributes;
			R = a_lineNumber;
			E = a_streamLength;

			this.r = a_value;
			cgi = a_level;
		}

		/// <summary>
		/// Shares the caller's TLc instead of building one, which is why mine is false here.
		/// </summary>
		internal TLS(TLS a_parent,TLc a_systemNamespace,TXc a_children,TXc a_attributes,int a_lineNumber,int a_streamLength,TLK a_value,int a_level)
		{
			this.parent = a_parent;
			systemNamespace = a_systemNamespace;
			mine = false;

			cge = a_children;
			C = a_attributes;
			R = a_lineNumber;
			E = a_streamLength;

			cgi = a_level;
			r = a_value;
		}

		/// <summary>
		/// Linear walk of the sibling chain; reports true only for a node that is actually linked
		/// under this one.
		/// </summary>
		public bool i(TLS a_child)
		{
			for(TLS c=firstChild;c!=null;c=c.next)
				if (a_child==c)
					return true;
			return false;
		}

		public string D(){return systemNamespace.j;}
		public string x(){return systemNamespace.W;}
		public string m(){return systemNamespace.F;}
		public string s(){return systemNamespace.H;}
		/// <summary>
		/// Recurses to the root and appends "/" plus D() at each level, so a root "a" with a child
		/// "b" gives "/a/b".
		/// </summary>
		public string e()
		{
			string nsname = "";
			if (parent!=null)
				nsname = parent.e();
			return (nsname+"/"+D());
		}

		public TLS k()
		{
			return parent;
		}

		public void s(TLS newParent)
		{
			this.parent = newParent;
		}

		public int c()
		{
			return _childrenCount;
		}

		/// <summary>
		/// The list is built on first use and cached in cgf; every insert or removal sets cgf to
		/// null so the next call rebuilds it.
		/// </summary>
		public TXc y()
		{
			if (cgf==null)
			{
				cgf = new TXc(_childrenCount);
				for(TLS c=firstChild;c!=null;c=c.next)
					cgf.Add(c);
			}
			return cgf;
		}

		/// <summary>
		/// Looks up a prefix among this node's C entries, read as TLi, by either their e() or s()
		/// value, and returns s(); it then climbs the parents and gives "" when even the root has
		/// no match.
		/// </summary>
		public string L(string a_systemNamespace)
		{
			for(int i=0;i<C.hh();i++)
			{
				TLi a = (TLi)C.s(i);
				if (a.e().Equals(a_systemNamespace) || a.s().Equals(a_systemNamespace))
					return a.s();
			}
			if (parent!=null)
				return parent.L(a_systemNamespace);
			else
				return "";
		}

		/// <summary>
		/// With qf true the step must match this node itself, and a filter then tests this node:
		/// [1] is the only index accepted, and an attribute filter must hold. With qf false the
		/// step searches this node's children.
		/// </summary>
		public TLS x(TXX a_path,bool qf)
		{
			TLS result = null;
			string path = a_path.i();

			if (path.Equals("."))
			{
				result = this;
			}
			else if (path.Equals(".."))
			{
				result = parent;
			}
			else
			{
				int begin;
				// Handle [n]
				begin = 0;
				int end = 0;
				string index = "";
				if ((begin=path.IndexOf('['))>-1)
				{
					end = path.IndexOf(']',begin);
					// Splits "item[2]" into the filter text "2" and the name "item"; the text
					// after the closing bracket is dropped.
					index = TQP.r(path,begin+1,end).Trim();
					path = TQP.r(path,0,begin).Trim();
				}
				// Handle ns:xxxx
				if ((begin=path.IndexOf(':'))!=-1)
				{
					// A prefix resolves through L up the ancestors; an unknown prefix fails the
					// whole step. With p mapped to "urn:x", "p:item" becomes "urn:x/item".
					string ns = L(TQP.r(path,0,begin).Trim());
					if (ns.Length==0)
						return null;
					if (!(ns.EndsWith("/")))
						ns = ns + "/";
					path = ns + TQP.A(path,begin+1).Trim();
				}
				if (path.Length>0 && qf && !this.Q(path))
					return null;

				if (index.Length>0 && firstChild!=null)
				{
					if (x(index))
					{
						begin = u(index);
						// The range test uses the count of all children, while the walk below
						// counts only matching ones, so too few matches end the walk at null.
						if (begin<1 || begin>_childrenCount)
							return null;
						if (!qf)
						{
							// Like "1", "2", "5"
							result = firstChild;
							// Counts down on each matching child, so [2] stops on the second child
							// whose name matches.
							for(;result!=null;result=result.next)
							{
								if (result.Q(path))
									begin--;
								if (begin==0)
									break;
							}
						}
						else
						{
							if (begin!=1)
								return null;
						}
					}
					else if (index.StartsWith("@"))
					{
						// Like "@name" or "@name=value"
						string name = "";
						string value = "";
						// The "=" must come after at least one name character; "@=x" takes the
						// else branch and looks for an attribute named "=x".
						if ((begin=index.IndexOf('=',1))>1)
						{
							name = TQP.r(index,1,begin).Trim();
							begin = begin + 1;
							end = index.Length-1;
							char quote = index[end];
							// The last character picks the quote, and runs of it are stripped from
							// both ends: "@id='7'" gives name "id" and value "7".
							if (quote=='"' || quote=='\'')
							{
								for(;begin<=end && index[begin]==quote;begin++);
								for(;end>=begin && index[end]==quote;end--);
							}
							value = TQP.r(index,begin,end+1).Trim();
						}
						else
						{
							// With no "=", value stays "", so k then needs an attribute whose
							// value is empty.
							name = TQP.A(index,1).Trim();
						}
						if (!qf)
						{
							result = firstChild;
							for(;result!=null;result=result.next)
							{
								if (result.Q(path) && result.k(name,value))
									break;
							}
						}
						else
						{
							if (!k(name,value))
								return null;
						}
					}
					else if (index.StartsWith("last()"))
					{
						end = 0;
						// "last()-1" sets end to 1, so the backward walk skips one matching child
						// and returns the one before last; a non-numeric offset fails the step.
						if ((begin=index.IndexOf('-'))>-1)
						{
							string index2 = TQP.A(index,begin+1).Trim();
							if (x(index2))
							{
								end = u(index2);
							}
							else
							{
								return null;
							}
						}
						// Like "last()"
						result = lastChild;
						// Walks backwards from lastChild and counts down only on children whose
						// name matches.
						for(;result!=null;result=result.previous)
						{
							if (result.Q(path))
							{
								if (end==0)
									break;
								end--;
							}
						}
					}
					else
					{
						return null;
					}
				}
				else
				{
					// Like "name"
					if (!qf)
					{
						result = firstChild;
						for(;result!=null;result=result.next)
							if (result.Q(path))
								break;
					}
				}
			}

			if (qf)
			{
				result = this;
			}

			// Continues from the found node with the same TXX and qf false, so every further step
			// searches children.
			if (a_path.b() && result!=null)
			{
				result = result.x(a_path,false);
			}
			return result;
		}

		public bool Q(string a_text)
		{
			// Check name
			bool name;
			// An empty step or "*" matches any node.
			if (a_text.Length==0 || a_text.Equals("*"))
				name = true;
			else
				name = systemNamespace.m(a_text);
			return name;
		}

		/// <summary>
		/// Returns true for an empty string, since the loop never runs.
		/// </summary>
		static private bool x(string a_n)
		{
			for(int i=0;i<a_n.Length;i++)
				if (!char.IsDigit(a_n[i]))
					return false;
			return true;
		}
		/// <summary>
		/// Builds the value digit by digit in int arithmetic, so a very long digit string wraps
		/// silently unless checked arithmetic is on.
		/// </summary>
		static private int u(string a_n)
		{
			int	result = 0;
			for(int i=0;i<a_n.Length;i++)
				result = result*10 + (a_n[i]-'0');
			return result;
		}

		/// <summary>
		/// A "p:name" argument also requires each candidate's y() to equal "p"; name and value must
		/// both match exactly.
		/// </summary>
		public bool k(string a_name,string a_val)
		{
			// Divide prefix
			string ns = "";
			int begin = a_name.IndexOf(':');
			if (begin>=0)
			{
				ns = TQP.r(a_name,0,begin);
				a_name = TQP.A(a_name,begin+1);
			}
			// Check attributes
			for(int i=0;i<cge.hh();i++)
			{
				// Items of cge are read as TLe here, while L reads C items as TLi.
				TLe a = (TLe)cge.Q(i);
				if (ns.Length>0 && !(a.y().Equals(ns)))
					continue;
				if (a.v().Equals(a_name) && a.x().Equals(a_val))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Always passes lastChild, so the new node goes to the end of the chain, or becomes the
		/// only child when the chain is empty.
		/// </summary>
		public void z(TLS a_child)
		{
			a_child.parent = this;
			insertAfter(lastChild,a_child);
		}
		private void insertAfter(TLS a_after,TLS a_R)
		{
			// A node listed in B is ignored and never linked or counted.
			if (B.IndexOf(a_R)==-1)
			{
				// The count rises before linking, in both branches.
				_childrenCount++;

				if (firstChild!=null && lastChild!=null && a_after!=null)
				{
					// Add into tree
					TLS following = a_after.next;
					a_after.next = a_R;
					a_R.previous = a_after;
					a_R.next = following;
					if (following==null)
						lastChild = a_R;
					cgf = null;
				}
				else
					insertFirst(a_R);
			}
		}
		private void insertFirst(TLS a_R)
		{
			TLS first = firstChild;
			if (first==null)
			{
				firstChild = lastChild = a_R;
				a_R.previous = null;
				a_R.next = null;
			}
			else
			{
				a_R.next = firstChild;
				firstChild.previous = a_R;
				firstChild = a_R;
			}
			cgf = null;
		}

		/// <summary>
		/// Does nothing unless this is the child's parent. A child not yet in the chain is recorded
		/// in B, which blocks its later insertion.
		/// </summary>
		public void ss(TLS a_child)
		{
			// Check that this is the parent
			if (!(a_child.parent==this)) return;

			if (!i(a_child))
				this.B.Add(a_child);
			else
			{
				this._childrenCount--;

				TLS prev = a_child.previous;
				TLS following = a_child.next;
				if (prev==null)
				{
					firstChild = following;
				}
				else
				{
					prev.next = following;
				}

				if (following==null)
				{
					lastChild = prev;
				}
				else
				{
					following.previous = prev;
				}
				cgf = null;
			}
		}

		/// <summary>
		/// Zero-based: sC(0) is firstChild, sC(2) the third child, and an index past the end gives
		/// null.
		/// </summary>
		public TLS sC(int a_n)
		{
			TLS result = firstChild;
			for(;a_n-->0 && result!=null;result = result.next);
			return result;
		}

		public string N()
		{
			return cgg.ToString();
		}

		// Clone
		public override object Clone()
		{
			// MemberwiseClone is shallow, so the clone shares parent and sibling links, the lists
			// and the name record.
			return this.MemberwiseClone();
		}

		private TLS parent;
		private TLS previous;
		private TLS next;
		private TLS firstChild;
		private TLS lastChild;
		internal TXc C;
		internal TXc cge;
		/// <summary>
		/// Cache for y(); null means it must be rebuilt.
		/// </summary>
		internal TXc cgf;
		internal int R;
		internal int v;
		internal int E;
		internal int cgh;
		internal int cgi;
		/// <summary>
		/// Kept in step with the sibling chain by insertAfter and ss.
		/// </summary>
		private int _childrenCount;

		private bool mine;

		private TLc systemNamespace;

		internal TXc B = new TXc();

		// For stream Output
		internal TQN cgg = new TQN(16);

		/// <summary>
		/// Holds the TSz renderer for this node; TLQ casts it and skips nodes where it is null.
		/// </summary>
		internal object cgl = null;
		internal TLK r = null;
	}

	// -------------------------------------------------------------------------

	class TLi : TiL
	{
		public TLi() : this("","")
		{
		}
		public TLi(string a_value,string a_prefix)
		{
			root = a_value;
			ns = a_prefix;
		}

		public string s(){return root;}
		public string e(){return ns;}

		/// <summary>
		/// For a string containing ":" after its first character, both sides get the same ns+":"
		/// prefix, so it still reduces to comparing with root. "a:b" equals only a root of "a:b".
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj is string)
			{
				string ab = (string)obj;
				if (ab.IndexOf(':')>0)
					return (ns+":"+ab).Equals(ns+":"+root);
				else
					return ab.Equals(root);
			}
			else
				return base.Equals(obj);
		}

		/// <summary>
		/// The base hash doesn't reflect the string comparison in Equals.
		/// </summary>
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override string ToString()
		{
			TQN rsbstr = new TQN();
			rsbstr.BK("");
			// ns "xmlns" adds no ":"+ns part before the ="root" text.
			if (!(ns.Equals("xmlns")))
			{
				rsbstr.BK(":"+ns);
			}
			rsbstr.BK("=\""+root+"\"");
			return rsbstr.ToString();
		}

		// Clone
		public override object Clone()
		{
			return this.MemberwiseClone();
		}

		string root;
		string ns;
	}

	// -------------------------------------------------------------------------

	class TLL
	{
		public static void c(byte[] srcData,int srcIndex,byte[] destData,int destIndex,int length)
		{
			System.Array.Copy(srcData,srcIndex, destData,destIndex,length);
		}

		public static System.Threading.Thread m()
		{
			return System.Threading.Thread.CurrentThread;
		}

		/// <summary>
		/// Monitor.PulseAll and Monitor.Wait require the caller to hold the lock on a, or they
		/// throw SynchronizationLockException.
		/// </summary>
		public static void c(object a)
		{
			System.Threading.Monitor.PulseAll(a);
		}

		public static void W(object a,int b)
		{
			System.Threading.Monitor.Wait(a,b);
		}

		public static object G(IDictionary a,object b)
		{
			return a[b];
		}

		public static void v(IDictionary a,object b,object c)
		{
			a[b] = c;
		}

		public static int u(IDictionary a)
		{
			return a.Count;
		}
	}

	// -------------------------------------------------------------------------

	class TLU
	{
		public TLU(string pattern) : this(pattern,0)
		{
		}
		public TLU(string pattern, int options)
		{
			// Bit 1 wins over bit 2, so the two are never combined; bit 4 adds IgnoreCase, and
			// CultureInvariant is always on. Options 5 give Singleline, IgnoreCase and
			// CultureInvariant.
			this.options = RegexOptions.None;
			if ((options&1)==1)
				this.options |= RegexOptions.Singleline;
			else if ((options&2)==2)
				this.options |= RegexOptions.Multiline;
			if ((options&4)==4)
				this.options |= RegexOptions.IgnoreCase;
			this.options |= RegexOptions.CultureInvariant;

			this.pattern = pattern;
		}

		public TLa L(string input)
		{
			// Uses the static Regex.Matches on each call, so the pattern is not kept as a compiled
			// Regex object here.
			return new TLa(input,System.Text.RegularExpressions.Regex.Matches(input,pattern,options));
		}

		String pattern = "";
		RegexOptions options = RegexOptions.None;
	}

	// -------------------------------------------------------------------------

	class TLa
	{
		/// <summary>
		/// W loads the first match right away, so Q() tells at once whether there was any match.
		/// </summary>
		public TLa(string input,System.Text.RegularExpressions.MatchCollection a_matches)
		{
			source_String = input;
			oper_Matches = a_matches;
			W();
		}

		public bool Q()
		{
			return loop;
		}

		/// <summary>
		/// Advances to the next match: lastIndex gets the previous end, and startIndex the end of
		/// the current match.
		/// </summary>
		public bool c()
		{
			bool result = false;
			if (oper_Matches!=null)
			{
				result = oper_CurrentIndex<oper_Matches.Count;
				if (result)
				{
					oper_CurrentMatch = oper_Matches[oper_CurrentIndex++];
					lastIndex = startIndex;
					oper_StartIndex = oper_CurrentMatch.Index;
					startIndex = oper_StartIndex + oper_CurrentMatch.Length;
				}
				else
				{
					oper_CurrentMatch = null;
				}
			}
			return result;
		}

		public string e(int i)
		{
			// Needs a current match; after c() has returned false, oper_CurrentMatch is null.
			string result = oper_CurrentMatch.Groups[i].Value;
			return result;
		}

		public void W()
		{
			oper_CurrentIndex = 0;
			oper_CurrentMatch = null;
			oper_StartIndex = 0;
			startIndex = 0;
			lastIndex = 0;
			loop = c();
		}

		System.Text.RegularExpressions.MatchCollection oper_Matches = null;
		int oper_CurrentIndex = 0;
		System.Text.RegularExpressions.Match oper_CurrentMatch = null;
		int oper_StartIndex = 0;
		int startIndex = 0;
		int lastIndex = 0;
		bool loop = false;
		string source_String = "";
	}

	// -------------------------------------------------------------------------

	class TLb : Tii
	{
		public static byte[] jg(byte[] _Data)
		{
			return _Data==null?Tii.r:MO(_Data,0,_Data.Length);
		}

		/// <summary>
		/// Clamps the range: with length 10, index 8 and size 5, size shrinks to 2; an index past
		/// the end yields an empty array.
		/// </summary>
		public static byte[] MF(byte[] _Data,int index,int _Size)
		{
			if (_Data==null)
			{
				return Tii.r;
			}
			if (index<0)
			{
				index = 0;
			}
			else if (index>_Data.Length)
			{
				index = _Data.Length;
			}
			if (_Size<0)
			{
				_Size = 0;
			}
			if (index+_Size>_Data.Length)
			{
				_Size = _Data.Length - index;
			}
			return MO(_Data,index,_Size);
		}

		private static byte[] MO(byte[] _Data,int a,int _Size)
		{
			byte[] buffer = new byte[_Size];
			TLL.c(_Data,a,buffer,0,_Size);
			return buffer;
		}

		/// <summary>
		/// Little-endian bytes with leading zero bytes dropped: 0x1234 gives {0x34,0x12} and 0
		/// gives {0x00}. A negative value always takes 4 bytes.
		/// </summary>
		internal static byte[] jp(int _ii)
		{
			int x = sizeof(int);
			uint mask = 0xFF000000;	// highest byte
			while (x>1 && (mask & _ii)==0)	// drop by 1
			{
				x--;
				mask >>= 8;
			}
			byte[] array = new byte[x];
			int len=0;
			while(len<x)
			{
				array[len] = (byte)_ii;
				len++;
				_ii >>= 8;
			}
			return array;
		}

		/// <summary>
		/// Big-endian, holding only the low _Size bytes and at most 4: hash 0x01020304 with size 2
		/// gives {0x03,0x04}.
		/// </summary>
		internal static byte[] nt(int _Hash,int _Size)
		{
			_Size = System.Math.Min(_Size, sizeof(int));
			byte[] result = new byte[_Size];
			int _Word = 0;
			while(_Word<_Size)
			{
				result[_Size - (_Word++) - 1] = (byte)(_Hash & 0x000000FF);
				_Hash >>= 8;
			}
			return result;
		}

		/// <summary>
		/// Splits at any single character of _Token. "a, ,b" with "," and trimming gives {"a","b"},
		/// and with _AddEmpty gives {"a","","b"}.
		/// </summary>
		public static string[] YY(string _Source, string _Token, bool _Trim, bool _AddEmpty)
		{
			// Check
			if (_Source==null || _Source.Length==0)
			{
				return new string[0];
			}

			// Set char arrays
			char[] _sourceChars = _Source.ToCharArray();
			char[] _tokenChars = _Token.ToCharArray();
			string _Element;
			TXc al = new TXc();

			int	index = 0;
			int _index_S = 0;
			while(_index_S<_sourceChars.Length)
			{
				for(int j=0;j<_tokenChars.Length;j++)
				{
					if (_sourceChars[_index_S]==_tokenChars[j])
					{
						int iFirst = index;

						int iLast = _index_S;
						if (_Trim)
						{
							// Trim start
							for(;iFirst<iLast && char.IsWhiteSpace(_sourceChars[iFirst]);iFirst++);
							// Trim end
							for(;iFirst<iLast && char.IsWhiteSpace(_sourceChars[iLast-1]);iLast--);
						}
						if (iFirst!=iLast || _AddEmpty)
							al.Add(TQP.r(_Source,iFirst,iLast));
						index = _index_S+1;

						break;
					}
				}
				_index_S++;
			}
			// A delimiter at the very end leaves index equal to the length, so no trailing empty
			// element is added even with _AddEmpty.
			if (index<_Source.Length)
			{
				// Add remain
				_Element = TQP.A(_Source,index);
				if (_Trim)
				{
					_Element = _Element.Trim();
				}
				if (_Element.Length>0 || _AddEmpty)
				{
					al.Add(_Element);
				}
			}

			// ArrayList to String array
			return (string[])al.ToArray(typeof(string));
		}

		public static long jq(string a_string)
		{
			return nj(a_string,10);
		}

		public static long nj(string a_string,int a_radix)
		{
			// Radix 16 takes hex digits with no sign or "0x"; any other radix parses as signed
			// decimal. Bad input throws FormatException or OverflowException.
			return long.Parse(a_string, a_radix==16 ? (NumberStyles.AllowHexSpecifier |NumberStyles.AllowLeadingWhite |NumberStyles.AllowTrailingWhite) : (NumberStyles.AllowLeadingSign |NumberStyles.AllowLeadingWhite |NumberStyles.AllowTrailingWhite) );
		}

		public static char nB(TQN a,int _Index)
		{
			return a.k(_Index);
		}

		public static string MU(TQN a,int _Begin,int _End)
		{
			return a.s(_Begin,_End-_Begin);
		}

		public static string nh(TQN a,int _Begin)
		{
			return MU(a, _Begin, a.s());
		}

		public static string na(string s,int _Begin)
		{
			return s.Substring(_Begin);
		}

		public static string Md(string s,int _Begin,int _End)
		{
			return s.Substring(_Begin, _End-_Begin);
		}

		public static bool nR(string a,string b)
		{
			return nC(a,b)==0;
		}

		public static int nC(string a,string b)
		{
			return string.Compare(a,b,StringComparison.OrdinalIgnoreCase);
		}

		// string -> byte[] with the system default charset
		internal static byte[] jV(string a_s)
		{
			return BZ().GetBytes(a_s);
		}

		internal static byte[] jt(string a_s)
		{
			return System.Text.Encoding.UTF8.GetBytes(a_s);
		}

		internal static long jj(string a_string)
		{
			// Parses into an int before widening, so "FFFFFFFF" gives -1 rather than 4294967295.
			return int.Parse(a_string,NumberStyles.HexNumber);
		}

		internal static string jI(byte[] b)
		{
			return MZ(b,0,b.Length);
		}
		internal static System.Text.Encoding BZ()
		{
			// Encoding.Default is UTF-8 on .NET Core but the system ANSI code page on .NET
			// Framework.
			return System.Text.Encoding.Default;
		}
		internal static string MZ(byte[] _Buffer,int _Offset,int _Count)
		{
			return BZ().GetString(_Buffer,_Offset,_Count);
		}
		internal static string jS(byte[] resultBuffer)
		{
			// Drop a trailing zero byte
			if (resultBuffer!=null && resultBuffer.Length>0 && resultBuffer[resultBuffer.Length-1]==0)
			{
				return Xw(resultBuffer,0,resultBuffer.Length-1);
			}
			else
			{
				return Xw(resultBuffer,0,resultBuffer.Length);
			}
		}
		internal static string Xw(byte[] _Buffer,int _Offset,int _Count)
		{
			return System.Text.Encoding.UTF8.GetString(_Buffer,_Offset,_Count);
		}
	}

	// -------------------------------------------------------------------------

	class TLX
	{
		internal TLX()
		{
			in_Buffer = new byte[256];
			size = -1;
		}

		internal TLX jg(byte[] a_buffer)
		{
			return MF(a_buffer,0,a_buffer.Length);
		}

		/// <summary>
		/// a_length acts as an end position: MF(buf,2,5) appends the 3 bytes at positions 2 to 4.
		/// </summary>
		internal TLX MF(byte[] a_buffer,int a_index,int a_length)
		{
			if (a_buffer!=null)
			{
				int c = a_length-a_index;
				jq(c);
				TXm.J(a_buffer,a_index,in_Buffer,in_BufferCount,c);
				in_BufferCount += c;
			}
			return this;
		}

		internal TLX jp(int _Length)
		{
			return this.jg(TLb.jp(_Length));
		}

		private void jq(int g)
		{
			if (in_Buffer.Length<(in_BufferCount+g))
			{
				// Grows to the needed size plus a quarter: holding 200 bytes and adding 100
				// allocates 375.
				byte[] _Tmp = new byte[in_BufferCount+g+((in_BufferCount+g)/4)];
				TXm.J(in_Buffer,0,_Tmp,0,in_BufferCount);
				in_Buffer = _Tmp;
				if (tai)
					System.GC.Collect();
			}
		}

		/// <summary>
		/// Returns a copy of just the filled part, so later appends don't change it.
		/// </summary>
		internal byte[] BZ()
		{
			byte[] a_Data = new byte[in_BufferCount];
			TXm.J(in_Buffer,0,a_Data,0,in_BufferCount);
			return a_Data;
		}

		byte[] in_Buffer;
		int in_BufferCount;
		int size;
		string oldEncoding = TLb.BZ().WebName;
		bool tai = false;
	}

	// -------------------------------------------------------------------------

	class TLQ : TSz
	{
		/// <summary>
		/// The element must have a parent: TaU.W is called on it, and Tbb.L.x must accept the
		/// parent's s() or the constructor throws TiT.
		/// </summary>
		public TLQ(TLS a_treenode)
		{
			element = a_treenode;
			elementName = w.Q(a_treenode);

			TaU.W(element.k());
			if (!(Tbb.L.x(element.k().s())))
				throw new TiT(Bh(),Bh()+" cannot be a child of "+element.k().D()+".",element);
		}

		/// <summary>
		/// The finally block makes print.e run whether the children render or fail. A yN fault is
		/// first passed to print.D and then rethrown.
		/// </summary>
		public void th(Tah print)
		{
			print.nz(element.cgi);
			print.m(this);
			try
			{
				// Loop
				TXc children = element.y();
				TXU e = children.hC();
				while(e.ha())
				{
					TLS node = (TLS)e.hh();
					TSz renderer = (TSz)node.cgl;
					if (renderer!=null)
					{
						renderer.th(print);
					}
				}
			}
			catch (yN fault)
			{
				print.D(this,fault);
				throw;
			}
			finally
			{
				print.e(this);
			}
		}

		public string Bh() {return elementName;}

		/// <summary>
		/// A TcV output goes through e, which covers the children; any other output only gets this
		/// element's name.
		/// </summary>
		public void ta(Tcy aprintout)
		{
			if (aprintout is TcV)
				e((TcV)aprintout);
			else
				aprintout.T(Bh());
		}

		private void e(TcV aeF)
		{
			aeF.y(Bh()).c();
			// Loop
			TXc children = element.y();
			TXU e = children.hC();
			while(e.ha())
			{
				TLS node = (TLS)e.hh();
				TSz renderer = (TSz)node.cgl;
				if (renderer!=null)
				{
					renderer.ta(aeF);
				}
			}
		}

		TLS element;
		string elementName = null;

		internal static Taa w = new Taa("default","rsb:default","api:default","arc:default",new string[]{});
	}
}
