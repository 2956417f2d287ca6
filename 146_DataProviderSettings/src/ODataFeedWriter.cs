/*
 * Renders provider rows as an Atom feed with OData-style properties, or, when entry format is on,
 * as one standalone entry document. Initialize must run first: it reads the options to set the
 * title, base URL, select and expand maps, column mappings and key columns. WriteEntry writes the
 * header on the first row and appends each built entry to cau. WriteFeed ends the output, writing
 * the header first if no row came. The response status is set once, either before the first flush
 * or in Complete after a failure.
 */
using System;
using System.Globalization;

namespace DataProviderSettings
{
	/// <summary>
	/// Relies on inherited state (r, C, cas, cau, cav) and helpers from kSr; most output passes
	/// through the shared StringBuffer fields below, which are reused across rows.
	/// </summary>
	internal class ODataFeedWriter : kSr
	{
		/// <summary>
		/// Runs after the last row. With an empty result no WriteEntry call has written the header,
		/// so it is written here, and the feed still opens before the footer closes it.
		/// </summary>
		public override void WriteFeed(kLp context)
		{
			// WriteHeader sets r, so this check lets the header go out only once whichever method
			// reaches it first.
			if (!r && !IsEntryFormat)
			{
				WriteHeader(context, null);
			}
			WriteFeedFooter(context);
		}

		public override void Initialize(kLp context)
		{
			base.Initialize(context);
			// A "FormatAsEntry" setting switches every later step to the single-entry path.
			if (kxD.p("FormatAsEntry", context.H))
			{
				IsEntryFormat = true;
			}
			// An Options value already present is kept; otherwise it comes from the context.
			if (Options == null)
			{
				Options = context.R();
			}
			operation = Options.u("");
			// C must be set here because the column mapping and AllColumns below depend on it.
			if (context.H.I.q() > 0)
			{
				knS source = (knS)context.H.I.S();
				if (source != null)
				{
					C = source.wV();
				}
			}
			else
			{
				string opName = Options.gg("_opname", false);
				if (opName != null)
				{
					C = (kLE)context.H.N.v(opName);
				}
			}
			// Title and base URL are set only when an odata:title option exists; otherwise both
			// keep their empty defaults.
			if (Options != null && Options.u("odata:title") != null)
			{
				FeedTitle = Options.u("odata:title");
				BaseUrl = Options.u("odata:link");
				if (BaseUrl == null)
				{
					BaseUrl = "";
				}
				// rscIndex + 4 is the offset just past the four characters of ".rsc", so anything
				// after that marker is dropped and a "/" is added.
				int rscIndex = BaseUrl.IndexOf(".rsc");
				if (rscIndex > -1)
				{
					BaseUrl = StringHelper2.A(BaseUrl, 0, rscIndex + 4) + "/";
				}
				string suffix = knx.y(AkJ.q());
				if (!KeywordHelper.Qk(suffix))
				{
					BaseUrl = BaseUrl + "@" + suffix + "/";
				}
			}
			// A standalone entry has no enclosing feed element to declare namespaces, so
			// BuildEntry adds these attributes to its opening entry tag.
			if (IsEntryFormat && namespaceBuilder != null)
			{
				namespaceBuilder.PC(" ").PC(this.h()).PC("\"");
				namespaceBuilder.PC(" ").PC("http://www.w3.org/2005/Atom").PC("\"");
				namespaceBuilder.PC(" ").PC(this.J()).PC("\"");
				namespaceBuilder.PC(" ").PC("http://www.provider.example/ns?RsbOps/v2/").PC("\"");
				namespaceBuilder.PC(" ").PC(BaseUrl).PC("\"");
			}
			// SelectMap is keyed by the lowercased target name and holds the listed item;
			// BuildEntry keeps only properties whose target is in it, or all of them when "*" is
			// listed.
			string list = Options.gg("odata:select", true);
			if (!kxD.u(list))
			{
				string[] items = KeywordHelper.mT(list, true);
				for (int i = 0; i < items.Length; i++)
				{
					// When no target name is found, the item itself is used.
					string target = this.GetTargetName(items[i].ToLower());
					if (kxD.u(target))
					{
						target = items[i];
					}
					SelectMap.d(target.ToLower(), items[i]);
				}
			}
			// Each item has the form relation:column and is stored whole in a list under the text
			// before its first colon; for example "Orders:Id" and "Orders:Total" both go into
			// ExpandMap["Orders"].
			list = Options.gg("odata:expand_select", true);
			if (!kxD.u(list))
			{
				string[] items = KeywordHelper.mT(list, true);
				for (int i = 0; i < items.Length; i++)
				{
					string relation = items[i].Substring(0, items[i].IndexOf(':'));
					if (!ExpandMap.ContainsKey(relation))
					{
						ExpandMap.d(relation, new IndexedStringList<string>());
					}
					IndexedStringList<string> columns = (IndexedStringList<string>)ExpandMap.v(relation);
					columns.Add(items[i]);
				}
			}
			// With AllColumns set, BuildEntry takes column names from the row itself and ColumnMap
			// stays empty, so every property type resolves like a string.
			AllColumns = SelectMap.T() <= 0 && kSr.W(C);
			// ColumnMap is keyed by the lowercased source name; the target name falls back to the
			// source name, and columns flagged by bzi become key columns.
			if (C != null && !AllColumns)
			{
				for (int i = 0; i < C.cfy.y(); i++)
				{
					kxS column = (kxS)C.cfy.i(i);
					string name = column.E;
					string target = column.s;
					if (KeywordHelper.Qk(target))
					{
						target = name;
					}
					this.ColumnMap.d(name.ToLower(), new ODataFeedWriter.ColumnMapping(target, column.J));
					if (column.bzi)
					{
						keyColumns.Add(name);
					}
				}
			}
			else if (Options.O("odata:key") > 0)
			{
				int keyCount = Options.O("odata:key");
				for (int i = 1; i <= keyCount; i++)
				{
					keyColumns.Add(Options.d("odata:key", i));
				}
			}
			// A key such as "Orders:Id" (colon at 6) is replaced by what StringHelper2.T returns
			// from position 7, so only the part after the first colon is used to read row values.
			for (int i = 0; i < keyColumns.n(); i++)
			{
				string key = keyColumns.f(i);
				if (key != null && key.IndexOf(':') > -1)
				{
					keyColumns.T(StringHelper2.T(key, key.IndexOf(':') + 1), i);
				}
			}
			// TopLimit starts at -1; WriteEntry drops rows only when it is exactly 0.
			TopLimit = KeywordHelper.nm(Options.u("odata:top"), -1);
		}

		/// <summary>
		/// The header waits for the first row so it can be written with that row at hand; in entry
		/// format no feed header is written at all.
		/// </summary>
		public override void WriteEntry(kLp context, RowSource row)
		{
			if (!r && !IsEntryFormat)
			{
				WriteHeader(context, row);
			}
			if (TopLimit != 0)
			{
				AppendEntry(context, row);
			}
		}

		/// <summary>
		/// Builds the key predicate used in entry ids and links, and KeyList used as the entry
		/// title. For int key Id=5 the result is "(5)" with KeyList "5"; for keys Id=5 and Code="x"
		/// (string) it is "(Id=5,Code='x')" with KeyList "5,x". With no key columns it is
		/// "(EntryIndex)".
		/// </summary>
		protected internal void BuildKeyPredicate(RowSource row)
		{
			KeyPredicateBuilder.u(0);
			KeyPredicateBuilder.PC("(");
			this.KeyList = string.Empty;
			int keyCount = 0;
			// Counted first because the "name=" prefixes are written only when more than one key
			// exists.
			for (int i = 0; i < keyColumns.n(); i++)
			{
				if (keyColumns.f(i) != null)
				{
					keyCount++;
				}
			}
			if (keyCount > 0)
			{
				for (int i = 0; i < keyColumns.n(); i++)
				{
					string key = keyColumns.f(i);
					if (key == null)
					{
						continue;
					}
					string value = row.u(key);
					if (value == null)
					{
						// A key missing from the row falls back to the 1-based entry number, so
						// the id still has a value.
						value = EntryIndex.ToString();
					}
					if (!kxD.u(this.KeyList))
					{
						this.KeyList = this.KeyList + ",";
						KeyPredicateBuilder.PC(",");
					}
					this.KeyList = this.KeyList + value;
					string type = this.GetColumnType(key.ToLower());
					if (keyCount > 1)
					{
						KeyPredicateBuilder.PC(key).PC("=");
					}
					// Untyped and string keys are quoted; other types go in bare.
					if (kxD.u(type) || type.ToLower().Equals("string"))
					{
						KeyPredicateBuilder.PC("'" + kxD.O(value) + "'");
					}
					else
					{
						KeyPredicateBuilder.PC(value);
					}
				}
			}
			else
			{
				this.KeyList = EntryIndex.ToString();
				KeyPredicateBuilder.PC(this.KeyList);
			}
			KeyPredicateBuilder.PC(")");
		}

		/// <summary>
		/// A column missing from ColumnMap yields an empty type, which ResolveEdmType maps like a
		/// string.
		/// </summary>
		protected internal string GetEdmTypeName(string column)
		{
			return this.ResolveEdmType(column, null);
		}

		/// <summary>
		/// Maps a lowercased type name to one of a pair of kSr constants, choosing by whether cas
		/// is below kSr.Q. For example "Integer" becomes "integer" and gives kSr.cal below Q or
		/// kSr.U otherwise. When cas is at or above Q, "date" gets kSr.v, which ConvertValue
		/// formats as date only. Unknown names fall back to the string pair.
		/// </summary>
		protected internal string ResolveEdmType(string column, string type)
		{
			string result;
			if (type == null)
			{
				type = this.GetColumnType(column);
			}
			if (type == null || type.ToLower().Equals("string"))
			{
				result = cas < kSr.Q ? kSr.S : kSr.P;
			}
			else
			{
				type = type.ToLower();
				if (cas >= kSr.Q && type.Equals("date"))
				{
					result = kSr.v;
				}
				else if (type.Equals("datetime") || type.Equals("date"))
				{
					result = cas < kSr.Q ? kSr.cak : kSr.can;
				}
				else if (type.Equals("int") || type.Equals("integer"))
				{
					result = cas < kSr.Q ? kSr.cal : kSr.U;
				}
				else if (type.Equals("bool") || type.Equals("boolean"))
				{
					result = cas < kSr.Q ? kSr.Y : kSr.t;
				}
				else if (type.Equals("double"))
				{
					result = cas < kSr.Q ? kSr.cam : kSr.H;
				}
				else if (type.Equals("decimal"))
				{
					result = cas < kSr.Q ? kSr.d : kSr.g;
				}
				else if (type.Equals("binary") || type.Equals("base64binary") || type.Equals("hexbinary"))
				{
					result = cas < kSr.Q ? kSr.I : kSr.cao;
				}
				else if (type.Equals("guid"))
				{
					result = cas < kSr.Q ? kSr.X : kSr.a;
				}
				else
				{
					result = cas < kSr.Q ? kSr.S : kSr.P;
				}
			}
			return result;
		}

		/// <summary>
		/// The success status is decided once, before the first buffered text reaches
		/// base.FlushBuffer.
		/// </summary>
		protected internal override void FlushBuffer(kLp context)
		{
			if (!HeaderWritten)
			{
				ApplyStatusCode(context);
				HeaderWritten = true;
			}
			base.FlushBuffer(context);
		}

		protected internal void ApplyStatusCode(kLp context)
		{
			SetStatusCode(context, false);
		}

		/// <summary>
		/// Changes nothing unless kxY.q(0) holds. On failure the status becomes 400 unless the
		/// configured value is already 400 or more. Put, patch and merge, when cas equals kSr.Q,
		/// get 200 if cau has content and 204 if not. Delete gets 204. Other operations keep the
		/// existing status.
		/// </summary>
		protected internal virtual void SetStatusCode(kLp context, bool failed)
		{
			if (kxY.q(0))
			{
				if (failed)
				{
					IConfigSource config = AkJ.q();
					if (config == null || config.y().k() < 400)
					{
						context.X("_response").gr("statuscode", "400");
					}
				}
				else if (KeywordHelper.ne(operation, "put") || KeywordHelper.ne(operation, "patch") || KeywordHelper.ne(operation, "merge"))
				{
					if (context.X(string.Empty) != null && cas == kSr.Q)
					{
						if (cau != null && cau.L() > 0)
						{
							context.X("_response").gr("statuscode", "200");
						}
						else
						{
							context.X("_response").gr("statuscode", "204");
						}
					}
				}
				else if (KeywordHelper.ne(operation, "delete"))
				{
					if (context.X(string.Empty) != null)
					{
						context.X("_response").gr("statuscode", "204");
					}
				}
			}
		}

		/// <summary>
		/// Exceptions while setting the failure status are swallowed so that base.Complete always
		/// runs.
		/// </summary>
		protected internal override void Complete(kLp context, ProviderException error)
		{
			try
			{
				if (!HeaderWritten)
				{
					SetStatusCode(context, true);
					HeaderWritten = true;
				}
			}
			catch (Exception)
			{
			}
			base.Complete(context, error);
			// After completion the entry-format paths are taken. WriteFeed then skips the feed
			// header, and the footer writes only an entry already held, so no feed text follows.
			IsEntryFormat = true;
		}

		/// <summary>
		/// Opens the feed and leaves it open; entries follow in cau and WriteFeedFooter writes the
		/// closing tag. The updated value uses the atom:updated option when present and kxD.J()
		/// otherwise.
		/// </summary>
		protected internal virtual void WriteFeedHeader(kLp context, RowSource row)
		{
			cau.PC("<?xml version=\"1.0\" encoding=\"UTF-8\"?>" + "\n");
			cau.PC("<feed xmlns=\"http://www.w3.org/2005/Atom\" ");
			cau.PC("xml:base=\"" + BaseUrl + "\" ");
			cau.PC("xmlns:m=\"" + this.J() + "\" ");
			cau.PC("xmlns:info=\"http://www.provider.example/ns?RsbOps/v2/\" ");
			cau.PC(" ").PC(this.h()).PC("\"");
			cau.PC(">\n");
			cau.PC(kSr.n + "<title type=\"text\">");
			cau.PC(FeedTitle);
			cau.PC("</title>\n");
			cau.PC(kSr.n + "<id>" + BaseUrl + FeedTitle + "/</id>\n");
			cau.PC(kSr.n + "<updated>");
			if (Options.gg("atom:updated", true) == null)
			{
				cau.PC(kxD.J());
			}
			else
			{
				cau.PC(Options.gg("atom:updated", true));
			}
			cau.PC("</updated>\n");
			bool disableInfo = KeywordHelper.nS(Options.gg("odata:atomdisablersbinfo", true), false);
			// The C.n() element is written unless odata:atomdisablersbinfo turns it off.
			if (!disableInfo && C != null)
			{
				cau.PC(kSr.n).PC(C.n()).PC("\n");
			}
			cau.PC(kSr.n + "<link rel=\"self\" title=\"" + FeedTitle + "\" href=\"" + FeedTitle + "\" />\n");
			string count = string.Empty;
			string returnCount = Options.gg("odata:return_count", true);
			// Below kSr.Q a count element is written only for inlinecount "allpages"; otherwise
			// odata:count or a return_count option triggers it. A missing return_count is written
			// as 0.
			if (cas < kSr.Q)
			{
				string inlineCount = Options.gg("odata:inlinecount", true);
				if (KeywordHelper.ne(inlineCount, "allpages"))
				{
					count = "<m:count>" + (returnCount == null ? "0" : returnCount) + "</m:count>";
				}
			}
			else if (KeywordHelper.nT(Options.gg("odata:count", true), false) || !KeywordHelper.Qk(Options.gg("odata:return_count", false)))
			{
				count = "<m:count>" + (returnCount == null ? "0" : returnCount) + "</m:count>";
			}
			if (!KeywordHelper.Qk(count))
			{
				cau.PC(kSr.n + count);
			}
		}

		/// <summary>
		/// EntryIndex is raised before building, so the first row is entry 1 in fallback keys.
		/// </summary>
		protected internal virtual void AppendEntry(kLp context, RowSource row)
		{
			EntryIndex++;
			if (IsEntryFormat)
			{
				// A key-based query must match one row; a second row raises ProviderException, and
				// because the first entry is only held in singleEntry, nothing has been written
				// yet.
				if (entryWritten)
				{
					G = true;
					throw new ProviderException("rsb:dataservices", "Multiple entries found for key-based query.");
				}
				singleEntry = "<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>";
				singleEntry = singleEntry + BuildEntry(context, row);
				entryWritten = true;
			}
			else
			{
				cau.PC(BuildEntry(context, row));
				EntriesWritten++;
				// The count is raised before the test and reset after a flush, so cau is flushed
				// after every 151 entries.
				if (EntriesWritten > 150)
				{
					FlushBuffer(context);
					EntriesWritten = 0;
				}
			}
		}

		protected internal virtual void WriteFeedFooter(kLp context)
		{
			// The next-page link is written before the feed closes, with "&" escaped as "&amp;"
			// for the XML attribute.
			if (!IsEntryFormat)
			{
				string next = this.GetNextPageLink(context);
				if (next != null)
				{
					cau.PC("<link rel=\"next\" href=\"" + next.Replace("&", "&amp;") + "\" />\n");
				}
				cau.PC("</feed>\n");
				FlushBuffer(context);
			}
			else if (entryWritten)
			{
				cau.PC(singleEntry);
				FlushBuffer(context);
			}
		}

		/// <summary>
		/// Returns null when there is no next page. With serverpagingsize, odata:skip and
		/// prov:count read as 100, 200 and 100, the link carries $skip=300; a count of 40 is below
		/// the page size, so that page is the last and no link is made.
		/// </summary>
		protected internal string GetNextPageLink(kLp context)
		{
			string link = null;
			if (KeywordHelper.nT(context.R().gg("prov:usepagingtoken", true), false))
			{
				string token = context.R().gg("prov:skiptoken", true);
				if (!KeywordHelper.Qk(token))
				{
					link = BuildPageLink("$skiptoken", token);
				}
			}
			else
			{
				int pageSize = KeywordHelper.nm(context.R().gg("odata:serverpagingsize", true), 0);
				if (pageSize > 0)
				{
					int skip = KeywordHelper.nm(context.R().gg("odata:skip", true), 0);
					int count = KeywordHelper.nm(context.R().gg("prov:count", true), 0);
					if (count >= pageSize)
					{
						link = BuildPageLink("$skip", (skip + count).ToString());
					}
				}
			}
			return link;
		}

		/// <summary>
		/// An unknown or empty column gives a mapping with empty strings, never null.
		/// </summary>
		protected internal ODataFeedWriter.ColumnMapping GetColumnMapping(string column)
		{
			ODataFeedWriter.ColumnMapping mapping;
			if (!kxD.u(column) && this.ColumnMap.ContainsKey(column))
			{
				mapping = (ODataFeedWriter.ColumnMapping)this.ColumnMap.v(column);
			}
			else
			{
				mapping = new ODataFeedWriter.ColumnMapping(string.Empty, string.Empty);
			}
			return mapping;
		}

		/// <summary>
		/// Returns an empty string, not null, for an unmapped column; callers rely on this when
		/// they call ToLower on the result.
		/// </summary>
		protected internal string GetTargetName(string column)
		{
			string name = string.Empty;
			if (!kxD.u(column) && this.ColumnMap.ContainsKey(column))
			{
				ODataFeedWriter.ColumnMapping mapping = (ODataFeedWriter.ColumnMapping)this.ColumnMap.v(column);
				name = mapping.TargetName;
			}
			return name;
		}

		protected internal string GetColumnType(string column)
		{
			string type = string.Empty;
			if (!kxD.u(column) && this.ColumnMap.ContainsKey(column))
			{
				ODataFeedWriter.ColumnMapping mapping = (ODataFeedWriter.ColumnMapping)this.ColumnMap.v(column);
				type = mapping.TypeName;
			}
			return type;
		}

		/// <summary>
		/// Holds the output element name and the raw type name that ResolveEdmType turns into a
		/// property type.
		/// </summary>
		protected internal sealed class ColumnMapping
		{
			public string TargetName = null;
			public string TypeName = null;
			public ColumnMapping(string targetName, string typeName)
			{
				TargetName = targetName;
				TypeName = typeName;
			}
		}

		/// <summary>
		/// r is set before the attempt, so a failing header is not retried on the next row; the
		/// ProviderException goes to Ut instead of the caller.
		/// </summary>
		private void WriteHeader(kLp context, RowSource row)
		{
			this.r = true;
			try
			{
				WriteFeedHeader(context, row);
			}
			catch (ProviderException ex)
			{
				Ut(context, ex);
			}
		}

		/// <summary>
		/// A parameter with the same name already in the URL (at a position above 0) is cut out
		/// before the new one is added, so repeated paging does not stack several values.
		/// </summary>
		private string BuildPageLink(string name, string value)
		{
			StringBuffer link = new StringBuffer();
			string url = kxD.O(BaseUrl) + kxD.O(FeedTitle);
			int start = url.IndexOf(name);
			if (start > 0)
			{
				int end = url.IndexOf("&;", start + 1);
				link.PC(StringHelper2.A(url, 0, start - 1));
				if (end > start)
				{
					link.PC(StringHelper2.T(url, end));
				}
			}
			else
			{
				link.PC(url);
			}
			// "?" starts the query string when the URL has none; otherwise the joiner string is
			// used.
			if (link.ToString().IndexOf('?') > -1)
			{
				link.PC("&;");
			}
			else
			{
				link.PC("?");
			}
			link.PC(name).PC("=").PC(value);
			return link.ToString();
		}

		/// <summary>
		/// Builds one entry into the shared entryBuilder and returns its text, so the result must
		/// be used before the next call. BuildKeyPredicate runs first because the id, the edit link
		/// and every relationship link use its predicate.
		/// </summary>
		private string BuildEntry(kLp context, RowSource row)
		{
			entryBuilder.u(0);
			BuildKeyPredicate(row);
			if (IsEntryFormat)
			{
				entryBuilder.PC(kSr.n + "<entry");
				entryBuilder.PC(namespaceBuilder.ToString());
				entryBuilder.PC(">" + "\n");
			}
			else
			{
				entryBuilder.PC(kSr.n + "<entry>" + "\n");
			}
			entryBuilder.PC(kSr.cap + "<title>").PC(KeywordHelper.MW(this.KeyList)).PC("</title>" + "\n");
			entryBuilder.PC(kSr.cap + "<id>").PC(kxD.O(BaseUrl) + kxD.O(FeedTitle) + KeyPredicateBuilder.ToString()).PC("</id>" + "\n");
			if (cav != null && cav.Length > 0)
			{
				entryBuilder.PC(kSr.cap + "<category term=\"" + cav + "." + FeedTitle + "\" scheme=\"").PC(this.i()).PC("\"/>" + "\n");
			}
			// The edit link is written only when some key column has a value in this row.
			bool hasKey = false;
			for (int i = 0; i < keyColumns.n() && !hasKey; i++)
			{
				hasKey = !kxD.u(keyColumns.f(i)) && !kxD.u(row.u(keyColumns.f(i)));
			}
			if (hasKey)
			{
				entryBuilder.PC(kSr.cap + "<link rel=\"edit\" title=\"").PC(FeedTitle).PC("\" href=\"").PC(FeedTitle).PC(KeyPredicateBuilder.ToString()).PC("\"/>" + "\n");
			}
			RowSource options = context.R();
			// Relationships are read from the row by 1-based index. Each one yields a link holding
			// an inline feed of the related rows.
			for (int rel = 1; rel <= row.O("relationship:name"); rel++)
			{
				string relationName = row.d("relationship:name", rel);
				string relationKey = KeywordHelper.Qo(relationName);
				string relationTable = row.d("relationship:table", rel);
				string relationType = row.d("relationship:type", rel);
				entryBuilder.PC(kSr.cap + "<link rel=\"http://schemas.microsoft.com/ado/2007/08/dataservices/related/").PC(relationName).PC("\" type=\"application/atom+xml;type=feed\" ");
				entryBuilder.PC("title=\"").PC(relationName).PC("\" href=\"").PC(FeedTitle).PC(KeyPredicateBuilder.ToString()).PC("/").PC(relationName).PC("\">" + "\n");
				// A relation with no expand_select list gives null here, and then all of its
				// columns are shown.
				IndexedStringList<string> expandColumns = (IndexedStringList<string>)ExpandMap.v(relationKey);
				// The feed head is kept apart from the entries so it can be written alone when
				// every related value is null.
				StringBuffer feedHead = new StringBuffer();
				StringBuffer feedEntries = new StringBuffer();
				bool isEmpty = true;
				feedHead.PC(kSr.c).PC("<inline>" + "\n");
				feedHead.PC(kSr.R).PC("<feed>" + "\n");
				feedHead.PC(kSr.O).PC("<id>").PC(kxD.O(BaseUrl) + kxD.O(FeedTitle) + KeyPredicateBuilder.ToString()).PC("/" + relationName).PC("</id>" + "\n");
				feedHead.PC(kSr.O).PC("<title>").PC(relationName).PC("</title>" + "\n");
				feedHead.PC(kSr.O).PC("<updated>");
				if (Options.gg("atom:updated", true) == null)
				{
					feedHead.PC(kxD.J());
				}
				else
				{
					feedHead.PC(Options.gg("atom:updated", true));
				}
				feedHead.PC("</updated>" + "\n");
				feedHead.PC(kSr.O).PC("<link rel=\"self\" ");
				feedHead.PC("title=\"").PC(relationName).PC("\" href=\"").PC(FeedTitle).PC(KeyPredicateBuilder.ToString()).PC("/").PC(relationTable).PC("\"/>" + "\n");
				RowValues related = options.A(relationKey + ":*");
				if (related.y() > 0)
				{
					int relatedCount = KeywordHelper.nm(row.u(relationKey + "_count"), 0);
					// When relationType yields 1, exactly one related entry is written, whatever
					// the _count value says.
					if (KeywordHelper.Qv(relationType) == 1)
					{
						relatedCount = 1;
					}
					for (int index = 0; index < relatedCount; index++)
					{
						// Related keys are read by 1-based index and quoted when their _key_type
						// is string; for example key 7 of type string gives "('7')".
						string keyValue = row.d(relationKey + "_key", index + 1);
						string keyPredicate = string.Empty;
						if (!KeywordHelper.Qk(keyValue))
						{
							keyPredicate = keyValue;
							if (KeywordHelper.nF(row.d(relationKey + "_key_type", index + 1), "string"))
							{
								keyPredicate = "'" + keyPredicate + "'";
							}
							keyPredicate = "(" + keyPredicate + ")";
						}
						feedEntries.PC(kSr.O).PC("<entry>" + "\n");
						feedEntries.PC(kSr.O + kSr.n).PC("<id>").PC(kxD.O(BaseUrl) + kxD.O(relationName) + keyPredicate).PC("</id>" + "\n");
						feedEntries.PC(kSr.O + kSr.n).PC("<title type=\"text\">").PC(keyValue).PC("</title>" + "\n");
						feedEntries.PC(kSr.O + kSr.n).PC("<updated>");
						if (Options.gg("atom:updated", true) == null)
						{
							feedEntries.PC(kxD.J());
						}
						else
						{
							feedEntries.PC(Options.gg("atom:updated", true));
						}
						feedEntries.PC("</updated>" + "\n");
						feedEntries.PC(kSr.O + kSr.n).PC("<link rel=\"edit\" title=\"").PC(relationName).PC("\" href=\"").PC(relationTable + keyPredicate).PC("\"/>" + "\n");
						feedEntries.PC(kSr.O + kSr.n + "<link rel=\"http://schemas.microsoft.com/ado/2007/08/dataservices/related/").PC(FeedTitle).PC("\" type=\"application/atom+xml;type=entry\" ");
						feedEntries.PC("title=\"").PC(FeedTitle).PC("\" href=\"").PC(relationTable + keyPredicate).PC("/").PC(FeedTitle).PC("\"/>" + "\n");
						// Each related entry also links back to the other relationships of the
						// parent; the current one is left out.
						for (int other = 1; other <= row.O("relationship:name"); other++)
						{
							string otherName = row.d("relationship:name", other);
							string otherTable = row.d("relationship:table", other);
							if (!KeywordHelper.nF(otherName, relationKey))
							{
								feedEntries.PC(kSr.O + kSr.n + "<link rel=\"http://schemas.microsoft.com/ado/2007/08/dataservices/related/").PC(otherTable).PC("\" type=\"application/atom+xml;type=entry\" ");
								feedEntries.PC("title=\"").PC(FeedTitle).PC("\" href=\"").PC(relationTable + keyPredicate).PC("/").PC(otherTable).PC("\"/>" + "\n");
							}
						}
						if (cav != null && cav.Length > 0)
						{
							feedEntries.PC(kSr.O + kSr.n).PC("<category term=\"" + cav + "." + relationName + "\" scheme=\"").PC(this.i()).PC("\"/>" + "\n");
						}
						feedEntries.PC(kSr.O + kSr.n).PC("<content type=\"application/xml\">" + "\n");
						feedEntries.PC(kSr.O + kSr.cap).PC("<m:properties>" + "\n");
						for (int col = 0; col < related.y(); col++)
						{
							string name = related.i(col).ToString();
							if ((expandColumns == null || expandColumns.Contains(name)) && name.StartsWith(relationKey + ":"))
							{
								string element = options.u(name);
								// Related values are stored in the row with a zero-based suffix,
								// so "Orders:Total" for the first related entry is read from
								// "Orders:Total_0". The field name "Total" then picks the type
								// option "Orders_Total_type".
								string value = row.u(name + "_" + index.ToString());
								string field = StringHelper2.T(name, relationKey.Length + 1);
								string type = options.u(relationKey + "_" + field + "_type");
								type = this.ResolveEdmType(field, type);
								feedEntries.PC(kSr.O + kSr.c).PC("<d:").PC(element);
								if (!kxD.u(type))
								{
									if (string.Empty.Equals(value) && !type.Equals(cas < kSr.Q ? kSr.S : kSr.P))
									{
										value = null;
									}
									feedEntries.PC(" m:type=\"").PC(type).PC("\"");
									if (value == null)
									{
										feedEntries.PC(" m:null=\"true\"");
									}
									else
									{
										value = ConvertValue(value, type, cas, b());
									}
								}
								if (value == null)
								{
									feedEntries.PC("/>" + "\n");
								}
								else
								{
									isEmpty = false;
									feedEntries.PC(">").PC(kxD.O(value)).PC("</d:").PC(element).PC(">" + "\n");
								}
							}
						}
						feedEntries.PC(kSr.O + kSr.cap).PC("</m:properties>" + "\n");
						feedEntries.PC(kSr.O + kSr.n).PC("</content>" + "\n");
						feedEntries.PC(kSr.O).PC("</entry>" + "\n");
					}
				}
				feedEntries.PC(kSr.R).PC("</feed>" + "\n");
				feedEntries.PC(kSr.c).PC("</inline>" + "\n");
				// isEmpty stays true only if every related value was null; then all built entries
				// are dropped. An empty inline element is written when relationType yields 1, and
				// a feed head with no entries in every other case.
				if (isEmpty)
				{
					if (KeywordHelper.Qv(relationType) == 1)
					{
						entryBuilder.PC(kSr.c).PC("<inline/>" + "\n");
					}
					else
					{
						entryBuilder.PC(feedHead).PC("</feed>" + "\n");
						entryBuilder.PC(kSr.c).PC("</inline>" + "\n");
					}
				}
				else
				{
					entryBuilder.PC(feedHead).PC(feedEntries);
				}
				entryBuilder.PC(kSr.cap).PC("</link>" + "\n");
			}
			entryBuilder.PC(kSr.cap).PC("<content type=\"application/xml\">" + "\n");
			entryBuilder.PC(kSr.c).PC("<m:properties>" + "\n");
			IMetaObject columns;
			// With AllColumns the row's own names are used; otherwise only mapped columns appear,
			// in ColumnMap order.
			if (AllColumns)
			{
				columns = row.A((string)null).M();
			}
			else
			{
				columns = this.ColumnMap.y();
			}
			while (columns.wV())
			{
				string column = (string)columns.wj();
				// The select filter compares the lowercased target name; with AllColumns there is
				// no mapping, so only "*" lets a column through.
				if (SelectMap.T() > 0)
				{
					string target = this.GetTargetName(column).ToLower();
					if (!SelectMap.ContainsKey("*") && !SelectMap.ContainsKey(target))
					{
						continue;
					}
				}
				WriteProperty(row, column);
				entryBuilder.PC("\n");
			}
			entryBuilder.PC(kSr.c).PC("</m:properties>" + "\n");
			entryBuilder.PC(kSr.cap).PC("</content>" + "\n");
			entryBuilder.PC(kSr.n).PC("</entry>" + "\n");
			return entryBuilder.ToString();
		}

		/// <summary>
		/// Writes one property element into entryBuilder. The value is read by the source name
		/// first and then by the target name. The element is named by the target when a mapping
		/// exists.
		/// </summary>
		private void WriteProperty(RowSource row, string column)
		{
			string value = row.u(column);
			if (value == null)
			{
				value = row.u(this.GetTargetName(column));
			}
			string type = this.GetEdmTypeName(column);
			if (!AllColumns)
			{
				column = this.GetTargetName(column);
			}
			entryBuilder.PC(kSr.R).PC("<d:").PC(column);
			if (!kxD.u(type))
			{
				// An empty value in a non-string type is treated as null. An empty int, for
				// example, becomes a self-closing element with m:null="true".
				if (string.Empty.Equals(value) && !type.Equals(cas < kSr.Q ? kSr.S : kSr.P))
				{
					value = null;
				}
				entryBuilder.PC(" m:type=\"").PC(type).PC("\"");
				if (value == null)
				{
					entryBuilder.PC(" m:null=\"true\"");
				}
				else
				{
					value = ConvertValue(value, type, cas, b());
				}
			}
			if (value == null)
			{
				entryBuilder.PC("/>");
			}
			else
			{
				entryBuilder.PC(">").PC(kxD.O(value)).PC("</d:").PC(column).PC(">");
			}
		}

		/// <summary>
		/// Date types are parsed with the invariant culture and formatted through VK: "yyyy-MM-dd"
		/// for kSr.v and dateFormat for the other date type. Boolean types become lowercase "true"
		/// or "false" by nT's result. All other values pass through unchanged.
		/// </summary>
		public static string ConvertValue(string value, string type, double version, string dateFormat)
		{
			if (type.Equals(version < kSr.Q ? kSr.cak : kSr.can) || type.Equals(kSr.v))
			{
				DateConverter date = DateConverter.h(value, false, CultureInfo.InvariantCulture);
				value = date.VK(type.Equals(kSr.v) ? "yyyy-MM-dd" : dateFormat);
			}
			else if (type.Equals(version < kSr.Q ? kSr.Y : kSr.t))
			{
				value = KeywordHelper.nT(value, false) ? "true" : "false";
			}
			return value;
		}

		/// <summary>
		/// Set once a single entry has been built; it triggers the multiple-entries error and tells
		/// the footer whether to write anything.
		/// </summary>
		private bool entryWritten = false;
		protected internal RowSource Options = null;
		private string singleEntry = string.Empty;
		protected internal string BaseUrl = string.Empty;
		protected internal string FeedTitle = string.Empty;
		protected internal bool IsEntryFormat = false;
		private string operation = null;
		/// <summary>
		/// SelectMap holds lowercased target names mapped to selected items; ExpandMap holds
		/// relation names mapped to lists of relation:column items.
		/// </summary>
		protected internal ConfigSection SelectMap = new ConfigSection();
		protected internal ConfigSection ExpandMap = new ConfigSection();
		/// <summary>
		/// Reused for every entry; BuildEntry reads it back before returning.
		/// </summary>
		private StringBuffer entryBuilder = new StringBuffer();
		private StringBuffer namespaceBuilder = new StringBuffer();
		/// <summary>
		/// Rebuilt by BuildKeyPredicate for every row; its text is read several times while one
		/// entry is built.
		/// </summary>
		protected internal StringBuffer KeyPredicateBuilder = new StringBuffer();
		internal string KeyList = string.Empty;
		/// <summary>
		/// Lowercased source column names mapped to ColumnMapping values; filled only when
		/// AllColumns is false.
		/// </summary>
		protected internal ConfigSection ColumnMap = new ConfigSection();
		private IndexedStringList<string> keyColumns = new IndexedStringList<string>();
		/// <summary>
		/// Entries written since the last flush; AppendEntry resets it to 0 after each flush.
		/// </summary>
		protected internal int EntriesWritten = 0;
		/// <summary>
		/// Running 1-based count of rows passed to AppendEntry, used as the fallback key.
		/// </summary>
		protected internal int EntryIndex = 0;
		protected internal int TopLimit = -1;
		/// <summary>
		/// Makes sure the status code is set at most once, whether by FlushBuffer or by Complete.
		/// </summary>
		protected internal bool HeaderWritten = false;
		protected internal bool AllColumns = false;
	}
}
