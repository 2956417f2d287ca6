using System;

namespace QueryRewriting
{
	// The JSON parsing service base with helpers to convert JSON paths.
	internal class JsonSerializerBase
	{
		// I am the parsing exception.
		public System.Exception pendingError;
		public void ThrowIfError()
		{
			bool d = this.pendingError != null;
			if (d)
			{
				// A pending LogException is thrown as it is; any other exception is converted
				// first.
				d = this.pendingError is LogException;
				if (d)
				{
					throw (LogException)this.pendingError;
				}
				throw ExceptionConverter.ConvertToBase(this.pendingError);
			}
		}
		// Method to determine if the previous token is an opening bracket.
		public static bool IsAfterOpenBracket(JsonReader reader, int level)
		{
			bool f;
			// With no level below, there is no earlier token to look at, so false is returned.
			bool g = level < 1;
			if (g)
			{
				f = false;
			}
			else
			{
				g = reader.bE(level - 1).Equals("[");
				if (g)
				{
					f = true;
				}
				else
				{
					f = false;
				}
			}
			return f;
		}

		// Method to determine if the token two levels back is an opening bracket.
		public static bool IsTwoAfterOpenBracket(JsonReader reader, int level)
		{
			bool f;
			// Levels below 2 have no token two places back.
			bool g = level < 2;
			if (g)
			{
				f = false;
			}
			else
			{
				g = reader.bE(level - 2).Equals("[");
				if (g)
				{
					f = true;
				}
				else
				{
					f = false;
				}
			}
			return f;
		}

		// Method to convert a JavaScript notation path to a slash 
		// notation path starting with /json.
		// 
		//    Control Characters: /, \, [, ], and ' are control characters. 
		//    Enclose names in ['...'] where special characters should be 
		//    preserved.
		//
		// @param path The path to convert.
		//
		// @param escapeControls If true the "\\" character is prepended to
		// the escaped control character.
		//
		// @return The converted path, or an empty string for a null path.
		public static string ToSlashPath(string path, bool escapeControls)
		{
			string f;
			bool g = path == null;
			if (g)
			{
				f = "";
			}
			else
			{
				// A failing dollar-path expansion is ignored, and the path is then converted as
				// given.
				try
				{
					path = ExpandDollarPath(path, true);
				}
				catch (Exception)
				{
				}
				TextBuilder h = new TextBuilder("/");
				// States: 1 is the start of a segment, 2 a plain name, 4 inside [..], 5 inside
				// ['..'], 6 after a closing bracket, 3 inside an index bracket kept in the output.
				int j = 1;
				int k = -1;
				for (int o = 0; o < path.Length; o++)
				{
					bool p = o + 1 < path.Length;
					char r = path[o];
					char s = p ? path[o + 1] : '?';
					switch (j)
					{
					case 1:
						if (p && r == '[' && s == '\'')
						{
							j = 5;
							o++;
						}
						else
						{
							if (r == '[')
							{
								j = 4;
							}
							else
							{
								if (r == '/' || r == '.')
								{
									// Leading and repeated separators are skipped, so "a..b"
									// becomes /a/b.
									break;
								}
								j = 2;
								h.Md(r);
							}
						}
						break;
					case 2:
						if (r == '[')
						{
							j = 6;
							// The '[' is read again in state 6, so it is treated as an index that
							// follows a name.
							o--;
						}
						else
						{
							if (r == '/' || r == '.')
							{
								j = 1;
								h.Md('/');
							}
							else
							{
								h.Md(r);
							}
						}
						break;
					case 4:
						if (r == ']')
						{
							j = 6;
						}
						else
						{
							if (escapeControls && (r == '\\' || r == '/' || r == '['))
							{
								h.Md("\\").Md(r);
							}
							else
							{
								h.Md(r);
							}
						}
						break;
					case 5:
						if (p && r == '\'' && s == ']')
						{
							j = 6;
							o++;
						}
						else
						{
							if (escapeControls && (r == '\\' || r == '/' || r == '['))
							{
								h.Md("\\").Md(r);
							}
							else
							{
								h.Md(r);
							}
						}
						break;
					case 6:
						if (r == '[')
						{
							j = 3;
							// The position of the bracket is kept so a backslash can be inserted
							// before it if a name follows.
							k = h.D();
							h.Md('[');
						}
						else
						{
							if (r == '/' || r == '.' || r == '\\')
							{
								j = 1;
								h.Md("/");
							}
							else
							{
								if (escapeControls && k != -1)
								{
									h.sM(k, "\\");
									k = -1;
									j = 2;
									h.Md(r);
								}
								else
								{
									j = 2;
									h.Md(r);
								}
							}
						}
						break;
					case 3:
						if (r == ']')
						{
							j = 6;
							h.Md(']');
						}
						else
						{
							h.Md(r);
						}
						break;
					}
				}
				// An index left open at the end is closed, so "a[0" gives /json/a[0].
				if (j == 3)
				{
					h.Md("]");
				}
				path = h.ToString();
				// The /json prefix is added only when it is missing, ignoring case; for example
				// "a.b" gives /json/a/b.
				string lowerPath = path.ToLower();
				bool u = !(lowerPath == "/json" || lowerPath.StartsWith("/json/") || lowerPath.StartsWith("/json["));
				if (u)
				{
					path = "/json" + path;
				}
				u = path.EndsWith("/");
				if (u)
				{
					path = StringHelper.Y(path, 0, path.Length - 1);
				}
				// Every * becomes the LIKE wildcard %, so "a.*" gives /json/a/%.
				f = path.Replace("*", "%");
			}
			return f;
		}
		// Method to convert a dollar-prefixed dot notation path ($.a.b[0])
		// to a slash notation path (/a/b[0]). Paths that do not start with
		// '$' are returned unchanged.
		// 
		// @param path The dot notation path.
		// @param bracketNotation If true, bracketed names are kept as they are.
		// 
		// @return The converted path.
		public static string ExpandDollarPath(string path, bool bracketNotation)
		{
			string f;
			// Only a '$' in the first position starts the conversion, for example "$.a.b[0]" gives
			// /a/b[0].
			bool g = path.IndexOf('$') == 0;
			if (g)
			{
				path = StringHelper.N(path, 1);
				TextBuilder h = new TextBuilder("/");
				int j = 1;
				for (int k = 0; k < path.Length; k++)
				{
					bool o = k + 1 < path.Length;
					char p = path[k];
					char r = o ? path[k + 1] : '?';
					switch (j)
					{
					case 1:
					{
						bool s = bracketNotation && o && p == '[' && r == '\'';
						if (s)
						{
							j = 5;
							h.Md("['");
							k++;
						}
						else
						{
							s = bracketNotation && p == '[';
							if (s)
							{
								j = 4;
								h.Md("[");
							}
							else
							{
								s = p == '.';
								if (s)
								{
									break;
								}
								j = 2;
								h.Md(p);
							}
						}
						break;
					}
					case 2:
						if (p == '[')
						{
							j = 6;
							k--;
						}
						else
						{
							if (p == '.')
							{
								j = 1;
								h.Md('/');
							}
							else
							{
								h.Md(p);
							}
						}
						break;
					case 3:
					case 4:
						if (p == ']')
						{
							j = 6;
							h.Md(']');
						}
						else
						{
							h.Md(p);
						}
						break;
					case 5:
						if (o && p == '\'' && r == ']')
						{
							j = 6;
							k++;
							h.Md("']");
						}
						else
						{
							h.Md(p);
						}
						break;
					case 6:
						if (p == '[')
						{
							j = 3;
							h.Md('[');
						}
						else
						{
							if (p == '.')
							{
								j = 1;
								h.Md("/");
							}
							else
							{
								j = 2;
								h.Md(p);
							}
						}
						break;
					}
				}
				// An unclosed bracket or quoted name is closed at the end of the path.
				switch (j)
				{
				case 3:
				case 4:
					h.Md("]");
					break;
				case 5:
					h.Md("']");
					break;
				}
				f = h.ToString();
			}
			else
			{
				f = path;
			}
			return f;
		}
        /// <summary>
        /// get the name of the JSON element. A JSON element is one
        /// that has a name and value pair representation.
		/// </summary>
        /// <param name="reader">
        /// The reader holding the token stack.
        /// </param>
        /// <param name="level">
        /// The current level of the stack. 
        /// </param>
        /// <param name="name">
        /// A name/value pair name.
        /// </param>
        /// <returns></returns>
        public static string ResolveKey(JsonReader reader, int level, string name)
		{
			string g;
			bool h = level == 0;
			if (h)
			{
				g = name;
			}
			else
			{
				h = name == null;
				if (h)
				{
					name = reader.bE(level);
				}
				// An empty name directly inside an object becomes EmptyMarker; at level 0 the name
				// is returned unchanged.
				h = "{".Equals(reader.bE(level - 1)) && StringUtil2.CZ(name);
				if (h)
				{
					g = SortedJsonNode.EmptyMarker;
				}
				else
				{
					g = name;
				}
			}
			return g;
		}
		// Method to check that the markup type is json.
		protected internal void ValidateJsonMarkup()
		{
			// A null markup type passes; otherwise it must contain the json tag with the markup
			// prefix.
			bool d = this.markupType == null || this.markupType.Contains(StringUtil2.uX(this.markupPrefix, "json"));
			if (!d)
			{
				throw ErrorResources.CreateException((ErrorCode)9, 327685, "Invalid JSON markup. Expected json, but instead found [{0}].", new object[]
				{
					this.markupType
				});
			}
			bool d2 = this.markupType == null;
			if (!d2)
			{
				// The markup type is cleared after a successful check.
				this.markupType = null;
			}
		}

		// I am a JSON data character set encoding (utf-8, utf-16, etc.)
		protected internal string encodingName = "utf-8";
		protected internal bool validateOnLoad = true;
		// I am a JSON data "json" tag name.
		protected internal string markupType = null;
		// I am a JSON content prefix.
		protected internal string markupPrefix = "";

		public JsonSerializerBase()
		{
		}

		public static string LikeWildcard = "%";
		public static int StateNone = 0;
		public static int StateBracket = 1;
		/// <summary>
		/// Map capacities are chosen from this ascending list.
		/// </summary>
		internal static int[] HashCapacities = new int[]
		{
			11, 23, 31, 43, 61, 83, 101, 127, 149, 163,
			181, 211, 233, 251, 271, 293, 313, 347, 373, 401
		};
		public virtual FPS BuildPathMap(FPS source, bool lowerCaseValues, bool escapeControls)
		{
			bool g = source == null;
			FPS h;
			if (g)
			{
				h = new FPS(1);
			}
			else
			{
				// The capacity is the first listed value above twice the entry count; for example
				// 10 entries give 23. Beyond 200 entries no listed value is larger, so twice the
				// count is used.
				int j = source.D() * 2;
				for (int k = 0; k < JsonSerializerBase.HashCapacities.Length; k++)
				{
					bool o = JsonSerializerBase.HashCapacities[k] > j;
					if (o)
					{
						j = JsonSerializerBase.HashCapacities[k];
						break;
					}
				}
				FPS map = new FPS(j);
				Cursor keys = source.I();
				while (keys.xi())
				{
					string key = (string)keys.xC();
					string text = (string)source.S(key);
					string path = JsonSerializerBase.ToSlashPath(key, escapeControls);
					// A null value throws when values are lower-cased.
					map.b(path, lowerCaseValues ? text.ToLower() : text);
				}
				h = map;
			}
			return h;
		}
	}
}
