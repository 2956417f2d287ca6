using System;


namespace QueryRewriting
{
	/// 
	/// The base class for all SQLStatements that perform functions explaining queries
	/// in the database.
	/// 
	public class ExplainStatement3 : DbObject
	{
		/// 
		/// The query which will be explained
		/// 
		private QueryDefinition statement;
		/// 
		/// Should the query be analyzed and actually executed
		/// 
		private bool analyze;
		/// 
		/// Output/execution options for the explain
		/// 
		private LookupTable<string, string> options = new LookupTable<string, string>();

		public ExplainStatement3(CommandTextSource parser, SqlDialect dialect) : base(dialect)
		{
			parser.t();
			analyze = false;
			SqlToken acc = parser.N();
			// A quoted "(" is not taken as an option list.
			bool parenthesis = (!acc.N() && !acc.e && acc.x("("));
			if (parenthesis)
			{
				parser.t();
			}
			ParseOptions(parser, parenthesis);
			if (parenthesis)
			{
				parser.F(")");
			}
			// Everything remaining is the query to analyze
			// We want to read the raw text because the query text may be stored in the report
			// and the text may be necessary to read the report later.
			int querySt = parser.Rd();
			// Skips to the end of the statement so the query can be taken as raw text, keeping its
			// exact wording for the report.
			for (; !parser.RK(); parser.t())
			{
				if (parser.N().N())
				{
					break;
				}
			}
			string queryString = parser.C().Substring(querySt, parser.Rd() - querySt);
			if (queryString == null || queryString.Trim().Length == 0)
			{
				throw parser.v("EXPLAIN statement requires query to explain");
			}
			// The query is parsed separately from its raw text and any parse error is raised here
			// as the EXPLAIN failure.
			this.statement = QueryDefinition.N(queryString, dialect);
			if (this.statement.u() != null)
			{
				throw this.statement.u();
			}
			ParseComments(parser);
		}

		/// 
		/// Collects the comments that follow the query.
		/// 
		private void ParseComments(CommandTextSource parser)
		{
			// Scans the raw text after the query for trailing comments; it stops at the first
			// non-comment text and moves the parser to that point.
			string what = parser.C();
			int i = parser.Rd();
			int len = what.Length;
			while (i < len)
			{
				// Skip whitespace
				while (i < len && char.IsWhiteSpace(what[i]))
				{
					i++;
				}
				if (i + 1 < len)
				{
					char c1 = what[i];
					char c2 = what[i + 1];
					// Both "--" and "//" begin a line comment running to CR, LF or end of text.
					if ((c1 == '-' && c2 == '-') || (c1 == '/' && c2=='/')) // Format: '-' '-' comment ('\r' | [EOF])
					{
						// Single-line comment
						int commentBegin = i + 2;
						int commentEnd = commentBegin;
						// EOF acts as \r here
						while (commentEnd < len)
						{
							char ch = what[commentEnd];
							if (ch == '\r' || ch == '\n')
							{
								break;
							}
							commentEnd++;
						}
						this.GetColumnNames().Add(StringSlice.s(what, commentBegin, commentEnd));
						i = commentEnd;
					}
					else if (c1 == '/' && c2 == '*')
					{
						// Format: '/' '*' comment '*' '/'
						int commentBegin = i + 2;
						int commentEnd = what.IndexOf("*/", commentBegin);
						if (commentEnd < 0)
						{
							throw parser.v("Expected end of comment");
						}
						this.GetColumnNames().Add(StringSlice.s(what, commentBegin, commentEnd));
						i = commentEnd + 2;
					}
					else
					{
						// No further comment
						break;
					}
				}
				else
				{
					// There cannot be a comment here - not enough characters for it
					break;
				}
			}
			// Move iteration to point where we stopped
			parser.Im(i);
		}

		private void ParseOptions(CommandTextSource parser, bool parenthesis)
		{
			SqlToken option;

			// Without parentheses, an unknown or quoted word ends the options and begins the
			// query; inside parentheses it is an error.
			for (; ; )
			{
				 option = parser.N();
				if (option.N())
				{ // EOS
					break;
				}
				if (parenthesis && option.x(")"))
				{
					break;
				}

				if (option.x(","))
				{
					parser.t();
				}
				else
				{
					if (option.e)
					{
						// Quote around a token means we treat it like an identifier
						if (parenthesis)
						{
							throw parser.v("Unknown EXPLAIN option: " + option.K);
						}
						else
						{
							break;
						}
					}
					string ostr = option.K;
					if (!ParseOption(parser, ostr))
					{
						if (parenthesis)
						{
							throw parser.v("Unknown EXPLAIN option: " + ostr);
						}
						else
						{
							break;
						}
					}
				}
			}
		}

		private bool ParseOption(CommandTextSource parser, string name)
		{
			if (StringSlice.F("ANALYZE", name))
			{
				if (analyze)
				{
					throw parser.v("Duplicate EXPLAIN option: ANALYZE");
				}
				parser.t();
				analyze = true;
				return true;
			}
			else if (StringSlice.F("FORMAT", name))
			{
				// Each option may appear only once; a repeat throws.
				if (GetOption("FORMAT") != null)
				{
					throw parser.v("Duplicate EXPLAIN option: FORMAT");
				}
				ParseFormat(parser);
				return true;
			}
			else if (StringSlice.F("FileName", name) || StringSlice.F("EmulatedRowCount", name))
			{
				if (GetOption(name) != null)
				{
					throw parser.v("Duplicate EXPLAIN option: " + name);
				}
				ParseOptionValue(parser, name);
				return true;
			}
			else
			{
				return IsOptionHandled(parser, name);
			}
		}

		/// <summary>
		/// Recognises no further options; it always reports false.
		/// </summary>
		protected bool IsOptionHandled(CommandTextSource parser, string name)
		{
			bool handled = false;
			return handled;
		}

		private void ParseFormat(CommandTextSource parser)
		{
			// Parse '=' 'format type' (e.g. '= xml')
			parser.t();
			parser.F("=");

			SqlToken option = parser.t();
			if (option.N())
			{
				throw parser.v("FORMAT requires a format type (xml or json)");
			}
			// The format is stored lower case and limited to json, xml, text and html.
			string ost = option.K.ToLower();
			if (!("json".Equals(ost) || "xml".Equals(ost) || "text".Equals(ost) || "html".Equals(ost)))
			{
				throw parser.v("Unknown EXPLAIN format: " + option.K + ". Supported formats: xml, json, text, html");
			}
			this.options.j("FORMAT", ost);
		}

		private void ParseOptionValue(CommandTextSource parser, string name)
		{
			// Parse '=' value (e.g. '= xml')
			parser.t();
			parser.F("=");

			SqlToken option = parser.t();
			if (option.N())
			{
				throw parser.v("Expected value after '=' in EXPLAIN option '" + name + "'");
			}
			this.options.j(name, option.K);
		}

		private ExplainStatement3(SqlDialect dialect) : base(dialect)
		{
		}

		/// 
		/// @return the query being explained
		/// 
		public QueryDefinition GetStatement()
		{
			return statement;
		}

		/// 
		/// @return the selected output format
		/// 
		public string GetFormat()
		{
			// Without a FORMAT option the format is text.
			return GetOption("FORMAT") ?? "text";
		}

		/// 
		/// @return whether or not the query will be executed
		/// 
		public bool IsAnalyze()
		{
			return analyze;
		}

		/// 
		/// Gets the option value for the option.
		/// 
		/// @param name the option name
		/// @return the option value, or null if the option does not exist
		/// 
		public string GetOption(string name)
		{
			if (options == null || name == null)
			{
				return null;
			}
			// Exact key match first, then a scan with StringSlice.F so a name in other case still
			// finds its option.
			string value = options.t(name);
			if (value != null)
			{
				return value;
			}
			for (var iter = options.Jn(); iter.cb(); )
			{
				string key = iter.cI().ToString();
				if (StringSlice.F(name, key))
				{
					return options.t(key);
				}
			}
			return null;
		}

		/// 
		/// Returns all EXPLAIN option pairs.
		/// 
		public LookupTable<string, string> GetOptions()
		{
			return options;
		}

		public override void Accept(ISchemaVisitor visitor)
		{
		}

		/// 
		/// @return deep clone of this object
		/// 
		public override object Clone()
		{
			ExplainStatement3 l = new ExplainStatement3(null);
			l.CopyFrom(this);
			return l;
		}

		/// 
		/// @param original the original object
		/// 
		protected override void CopyFrom(DbObject original)
		{
			base.CopyFrom(original);
			ExplainStatement3 orig = (ExplainStatement3) original;
			this.statement = (orig.statement != null) ? ((QueryDefinition) orig.statement.Clone()) : null;
			analyze = orig.analyze;
			if (orig.options != null)
			{
				options = (LookupTable<string, string>) orig.options.Clone();
			}
		}

		public override string ToString()
		{
			var sb = new TextBuilder();
			sb.ZT("EXPLAIN");
			string fileName = GetOption("FileName");
			string emulatedRows = GetOption("EmulatedRowCount");
			string format = GetOption("FORMAT");
			// FORMAT=text is the default and is left out of the printed options.
			bool withOptions = format != null && !"text".Equals(format);
			bool nonEmptyMap = options != null && !options.JU();
			// Fixed order: ANALYZE, FileName, FORMAT, EmulatedRowCount, then any other options;
			// those three names are skipped in the loop so nothing prints twice.
			if (analyze || withOptions || nonEmptyMap)
			{
				sb.ZT(" (");
				bool first = true;
				if (analyze)
				{
					sb.ZT("ANALYZE");
					first = false;
				}
				if (fileName != null)
				{
					if (!first)
					{
						sb.ZT(" ");
					}
					sb.ZT("FileName").ZT("='").ZT(fileName).ZT("'");
					first = false;
				}
				if (withOptions)
				{
					if (!first)
					{
						sb.ZT(" ");
					}
					sb.ZT("FORMAT").ZT("=").ZT(format);
					first = false;
				}
				if (emulatedRows != null)
				{
					if (!first)
					{
						sb.ZT(" ");
					}
					sb.ZT("EmulatedRowCount").ZT("=").ZT(emulatedRows);
					first = false;
				}
				if (options != null)
				{
					for (var iter = options.Jn(); iter.cb(); )
					{
						string name = iter.cI().ToString();
						if (StringSlice.F("FileName", name) || StringSlice.F("EmulatedRowCount", name) || StringSlice.F("FORMAT", name))
						{
							continue;
						}
						if (!first)
						{
							sb.ZT(" ");
						}
						sb.ZT(name).ZT("=").ZT(options.t(name));
						first = false;
					}
				}
				sb.ZT(")");
			}
			sb.ZT(" ");
			if (this.statement != null && this.statement.j() != null)
			{
				sb.ZT(this.statement.j().ToString());
			}
			string str = sb.ToString();
			return str;
		}
	}
}
