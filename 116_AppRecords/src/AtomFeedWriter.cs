/*
 * Writes query results as an OData Atom XML feed, or as one standalone entry when the
 * FormatAsEntry parameter is true. Initialize reads the request input once to fix the base URI,
 * resource name, selected fields, column map, key columns and top count. WriteItem then emits the
 * feed header on the first row and one entry per row, and WriteStart writes the closing part.
 * Output collects in the inherited buffer and is flushed in batches. The first flush sets the HTTP
 * status through SetResponseStatus, which HandleError also calls when an error arrives before
 * anything was flushed.
 */
using App.Records;
using System;
using System.Globalization;

namespace App.Records
{
	internal class AtomFeedWriter: ResultWriter
	{
		public override void WriteStart(IRequestSettings a)
		{
			// If no row has arrived, the feed header is still written here, so an empty result
			// still forms a complete feed; single-entry mode skips the header entirely.
			bool bIII = Started || IsStreaming;
			if(!bIII)
			{
				BeginFeed(a, null);
			}
			
			// write the closing tag
			WriteFooter(a);
		}
		
		public override void Initialize(IRequestSettings a)
		{
		    base.Initialize(a);
		    // FormatAsEntry switches on single-entry mode. In that mode IsStreaming is true,
		    // WriteEntry buffers at most one entry, and no feed wrapper is written.
		    bool bIII = !TextUtil.IsTrue("FormatAsEntry", a.Parameters);
			if(!bIII)
			{
				IsStreaming = true;
			}
			
			// QueryOptions may already have been set before this call; it is read from the request
			// input only while it is still null.
			bIII = QueryOptions != null;
			if(!bIII)
			{
				QueryOptions = a.GetInput();
			}
			HttpMethod = QueryOptions.Get("");
			// The operation comes from the first operation reference when one exists, and
			// otherwise from a lookup by the _opname input; it may stay null.
			bIII = a.Parameters.Operations.Size() <= 0;
			if(!bIII)
			{
				OperationReference i = (OperationReference) a.Parameters.Operations.First();
				bIII = i == null;
				if(!bIII)
				{
					Operation = i.GetOperation();
				}
			}
			else
			{
				string j = QueryOptions.GetValue("_opname", false);
				bIII = j == null;
				if(!bIII)
				{
					Operation = (OperationInfo) a.Parameters.OperationMap.Get(j);
				}
			}

			// Without an odata:title input, ResourceName and BaseUri keep their initial values.
			bIII = QueryOptions == null || QueryOptions.Get("odata:title") == null;
			if(!bIII)
			{
				this.ResourceName = QueryOptions.Get("odata:title");
				BaseUri = QueryOptions.Get("odata:link");
				bIII = BaseUri != null;
				if (!bIII)
				{
					BaseUri = "";
				}
				// The link is cut just after the .rsc segment and given a trailing slash:
				// svc.rsc/Orders gives IndexOf 3, a cut at 7, and svc.rsc/. A non-empty scope from
				// the current request context is then appended as @scope/.
				int v = BaseUri.IndexOf(".rsc");
				bIII = v <= -1;
				if(!bIII)
				{
					BaseUri = StringHelper.Substring(BaseUri, 0, v+4)+"/";
				}
				string z = ContextHelper.GetScope(RequestContext.Current());
				bIII = DataHelper.IsNullOrEmpty(z);
				if(!bIII)
				{
					BaseUri = BaseUri + "@"+z+"/";
				}
			}
			// Only single-entry mode needs these namespace declarations, because the lone entry
			// has no enclosing feed element to carry them; BuildEntry copies them onto the entry
			// tag.
			bIII = !IsStreaming || NamespaceAttributes == null;
			if(!bIII)
			{
				NamespaceAttributes.Append("").Append(DataNamespace()).Append("\"");
				NamespaceAttributes.Append("").Append("http://www.w3.org/2005/Atom").Append("\"");
				NamespaceAttributes.Append("").Append(MetadataNamespace()).Append("\"");
				NamespaceAttributes.Append("").Append("http://ns.vendor.example/ops/v2/").Append("\"");
				NamespaceAttributes.Append("").Append(BaseUri).Append("\"");
			}

			// Each selected name is lowercased and mapped through ColumnMap, falling back to the
			// raw name when no mapping is found. The lowercased result becomes the key, so
			// BuildEntry lowercases before its lookups. A * entry selects every column.
			string aa = QueryOptions.GetValue("odata:select", true);
			bIII = TextUtil.IsEmpty(aa);
			if(!bIII)
			{
				string[] ab = DataHelper.Split(aa, true);
				for(int ac=0; ac < ab.Length; ac++)
				{
					string ad = MapColumnName(ab[ac].ToLower());
					bIII = !TextUtil.IsEmpty(ad);
					if(!bIII)
					{
						ad = ab[ac];
					}

					SelectedFields.Put(ad.ToLower(), ab[ac]);
				}
			}
			// UseSchemaOrder is set only when nothing is selected and the operation has a schema.
			// In that case ColumnMap is not filled here, BuildEntry walks the row's own keys, and
			// key columns come from the odata:key inputs instead.
			UseSchemaOrder = SelectedFields.Count() <= 0 && ResultWriter.HasSchema(Operation);
			bIII = Operation == null || UseSchemaOrder;
			if(!bIII)
			{
				for(int ac=0; ac < Operation.Columns.Count(); ac++)
				{
					// Get the columns from the query, unless SELECT * is requested
					ColumnInfo ae = (ColumnInfo) Operation.Columns.Get(ac);
					string af = ae.Name;
					string ah = ae.Alias;
					bIII = !DataHelper.IsNullOrEmpty(ah);
					if(!bIII)
					{
						ah = af;
					}
					string ai = ae.DataType;
					// ColumnMap keys are lowercased column names. Each value keeps the alias (or
					// the name when the alias is empty) and the declared data type.
					ColumnMap.Put(af.ToLower(), new AtomFeedWriter.ColumnMapping(ah, ai));
					bIII = !ae.IsKey;
					if(!bIII)
					{
						KeyColumns.Add(af);
					}
				}
			}
			else
			{
				bIII = QueryOptions.GetCount("odata:key") <= 0;
				if(!bIII)
				{
					int aj = QueryOptions.GetCount("odata:key");
					// odata:key values are read by 1-based position, from 1 up to the count
					// inclusive.
					for(int ac=1; ac <= aj; ac++)
					{
						KeyColumns.Add(QueryOptions.GetAt("odata:key", ac));
					}
				}
			}

			// Any prefix up to the first colon is removed from a key name, so ns:Id becomes Id.
			for(int ac=0; ac < KeyColumns.Count(); ac++)
			{
				string al = KeyColumns.Get(ac);
				bIII = al == null || !(al.IndexOf(':') > -1);
				if(!bIII)
				{
					KeyColumns.Set(StringHelper.Substring(al, al.IndexOf(':')+1), ac);
				}
			}

			// TopCount is -1 when odata:top is missing or not a number; WriteItem suppresses
			// entries only when it is exactly 0.
			TopCount = DataHelper.ToInt(QueryOptions.Get("odata:top"), -1);
		}

		public override void WriteItem(IRequestSettings a, DataItem i)
		{
			// The first row triggers the feed header, so Started is set before any entry is built;
			// single-entry mode never writes a header.
			bool bIII = Started || IsStreaming;
			if(!bIII)
			{
				BeginFeed(a, i);
			}

			bool j = true;
			bIII = TopCount != 0;
			if(!bIII)
			{
				j = false;
			}
			bIII = !j;
			if(!bIII)
			{
				WriteEntry(a, i);
			}
		}
		
		/// <summary>
		/// Rebuilds KeyText as the parenthesised key predicate and KeyValues as the comma-joined
		/// raw values for the current row. Values of string or untyped key columns are quoted and
		/// escaped, and the column name is written before them only when more than one key is set.
		/// For example, keys A and B with values x and y give (A='x',B='y') and x,y. A missing
		/// value falls back to EntryOrdinal, and with no key columns the predicate is just the
		/// ordinal, e.g. (3).
		/// </summary>
		protected internal void BuildKeyPredicate(DataItem a)
		{
			this.KeyText.SetLength(0);
			this.KeyText.Append("(");
			KeyValues = "";
			int i = 0;
			for(int j=0; j < KeyColumns.Count(); j++)
			{
				bool bIII = KeyColumns.Get(j) == null;
				if(!bIII)
				{
					i++;
				}
			}
            
			bool v = i <= 0;
			if(!v)
			{
				for(int j=0; j < KeyColumns.Count(); j++)
				{
					string z = KeyColumns.Get(j);
					bool bIII = z == null;
					if(!bIII)
					{
						string aa = a.Get(z);
						bIII = aa != null;
						if(!bIII)
						{
							aa = EntryOrdinal + "";
						}
						bIII = TextUtil.IsEmpty(KeyValues);
						if(!bIII)
						{
							KeyValues += ",";
							this.KeyText.Append(",");
						}
						KeyValues += aa;
	
						string ab = GetColumnType(z.ToLower());

						bIII = !TextUtil.IsEmpty(ab) && !ab.ToLower().Equals("string");
						if(!bIII)
						{
							bIII = i <= 1;
							if(!bIII)
							{
								this.KeyText.Append(z).Append("=");
							}
							this.KeyText.Append("'"+TextUtil.Escape(aa)+"'");
						}
						else
						{
							this.KeyText.Append(aa);
						}
					}
				}
			}
			else
			{
				KeyValues = EntryOrdinal + "";
				this.KeyText.Append(KeyValues);
			}
			this.KeyText.Append(")");
		}

		/// <summary>
		/// Maps a column's declared type to an Edm type constant chosen by ProtocolVersion. The
		/// type is lowercased before matching. A null, empty, string or unrecognised type yields
		/// the string type. The type date maps to the date type only from V4 on; below V4 it falls
		/// through to the date-time type.
		/// </summary>
		protected internal string GetEdmType(string a)
		{
			string y = GetColumnType(a);
			bool bIII = y != null && !y.ToLower().Equals("string");
			string ac;
			if(!bIII)
			{
				ac = ProtocolVersion < ResultWriter.VersionV4 ? ResultWriter.EdmString : ResultWriter.EdmStringV4;
			}
			else
			{
				y = y.ToLower();
				bIII = !(ProtocolVersion >= ResultWriter.VersionV4) || !"date".Equals(y);
				if(!bIII)
				{
					ac = ResultWriter.EdmDate;
				}
				else
				{
					bIII = !("datetime".Equals(y)) && !("date".Equals(y));
					if(!bIII)
					{
						ac = ProtocolVersion < ResultWriter.VersionV4 ? ResultWriter.EdmDateTime : ResultWriter.EdmDateTimeV4;
					}
					else
					{
						bIII = !("int".Equals(y)) && !("integer".Equals(y));
						if(!bIII)
						{
							ac = ProtocolVersion < ResultWriter.VersionV4 ? ResultWriter.EdmInt32 : ResultWriter.EdmInt32V4;
						}
						else
						{
							bIII = !("bool".Equals(y)) && !("boolean".Equals(y));
							if(!bIII)
							{
								ac = ProtocolVersion < ResultWriter.VersionV4 ? ResultWriter.EdmBoolean : ResultWriter.EdmBooleanV4;
							}
							else
							{
								bIII = !("double".Equals(y));
								if(!bIII)
								{
									ac = ProtocolVersion < ResultWriter.VersionV4 ? ResultWriter.EdmDouble : ResultWriter.EdmDoubleV4;
								}
								else
								{
									bIII = !("decimal".Equals(y));
									if(!bIII)
									{
										ac = ProtocolVersion < ResultWriter.VersionV4 ? ResultWriter.EdmDecimal : ResultWriter.EdmDecimalV4;
									}
									else
									{
										bIII = !("binary".Equals(y)) && !("base64binary".Equals(y)) && !("hexbinary".Equals(y));
										if(!bIII)
										{
											ac = ProtocolVersion < ResultWriter.VersionV4 ? ResultWriter.EdmBinary : ResultWriter.EdmBinaryV4;
										}
										else
										{
											bIII = !("guid".Equals(y));
											if(!bIII)
											{
												ac = ProtocolVersion < ResultWriter.VersionV4 ? ResultWriter.EdmGuid : ResultWriter.EdmGuidV4;
											}
											else
											{
												ac = ProtocolVersion < ResultWriter.VersionV4 ? ResultWriter.EdmString : ResultWriter.EdmStringV4;
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return ac;
		}

		/// <summary>
		/// Status and headers are set once, just before the first batch leaves; later flushes go
		/// straight to the base class. HandleError also sets HeaderFlushed, so this step does not
		/// overwrite an error status.
		/// </summary>
		protected internal override void FlushBuffer(IRequestSettings a)
		{
			bool bIII = HeaderFlushed;
			if(!bIII)
			{
				WriteHeaders(a);
				HeaderFlushed = true;
			}
			base.FlushBuffer(a);
		}

		protected internal void WriteHeaders(IRequestSettings a)
		{
			SetResponseStatus(a, false);
		}
	
		/// <summary>
		/// With i true it reports an error: status 400 is set unless the current request already
		/// carries a status of 400 or more. Otherwise the status follows HttpMethod, when the item
		/// lookup succeeds. POST gives 201 plus a Location of BaseUri, resource name and key
		/// predicate. PUT, PATCH and MERGE give 200 with a body or 204 without, but only at V4.
		/// DELETE gives 204, and other methods leave the status alone.
		/// </summary>
		protected internal virtual void SetResponseStatus(IRequestSettings a, bool i)
		{
			bool bIII = !i;
			if(!bIII)
			{
				RequestState j = RequestContext.Current();
				bIII = j != null && !(j.GetResponse().StatusCode() < 400);
				if(!bIII)
				{
					a.GetItem("_response").Set("statuscode", "400");
				}
			}
			else
			if(DataHelper.EqualsIgnoreCase(HttpMethod, "post"))
			{
				bIII = a.GetItem("") == null;
				if(!bIII)
				{
					bIII = this.KeyText == null || !(this.KeyText.Length() > 0);
					if(!bIII)
					{
						a.GetItem("").Set("Location", BaseUri+this.ResourceName+this.KeyText);
					}

					a.GetItem("_response").Set("statuscode", "201");
				}
			}
			else
			if(DataHelper.EqualsIgnoreCase(HttpMethod, "put") || DataHelper.EqualsIgnoreCase(HttpMethod, "patch") || DataHelper.EqualsIgnoreCase(HttpMethod, "merge"))
			{
				bIII = a.GetItem("") == null;
				if(!bIII)
				{
					bIII = ProtocolVersion != ResultWriter.VersionV4;
					if(!bIII)
					{
						bIII = this.Output == null || !(this.Output.Length() > 0);
						if(!bIII)
						{
							a.GetItem("_response").Set("statuscode", "200");
						}
						else
						{
							a.GetItem("_response").Set("statuscode", "204");
						}
					}
				}
			}
			else
			if(DataHelper.EqualsIgnoreCase(HttpMethod, "delete"))
			{
				bIII = a.GetItem("") == null;
				if(!bIII)
				{
					a.GetItem("_response").Set("statuscode", "204");
				}
			}
		}
	
		/// <summary>
		/// Any exception raised while setting the error status is swallowed, so the base error
		/// handling still runs. IsStreaming is then forced true, so WriteFooter no longer closes
		/// the feed or adds a next link, and writes only an entry that was already buffered.
		/// </summary>
		protected internal override void HandleError(IRequestSettings a, DataAccessException i)
		{
			try{
				bool bIII = HeaderFlushed;
				if(!bIII)
				{
					SetResponseStatus(a, true);
					HeaderFlushed = true;
				}
			}
			catch(System.Exception)
			{
			}
			
			base.HandleError(a, i);
			IsStreaming = true;			
		}
	
		protected internal virtual void WriteFeedHeader(IRequestSettings a, DataItem i)
		{
			// The header declares the Atom, metadata, info and data namespaces, so entries can use
			// plain Atom elements together with the m: and d: prefixes.
			this.Output.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n");
			this.Output.Append("<feed xmlns=\"http://www.w3.org/2005/Atom\" ");
			this.Output.Append("xml:base=\""+BaseUri+"\" ");
			this.Output.Append("xmlns:m=\"" + MetadataNamespace() + "\" ");
			this.Output.Append("xmlns:info=\"http://ns.vendor.example/ops/v2/\" ");
			this.Output.Append("xmlns:d=\"").Append(this.DataNamespace()).Append("\"");
			this.Output.Append(">\r\n");
			this.Output.Append(ResultWriter.Indent1 + "<title type=\"text\">");
			this.Output.Append(this.ResourceName);
			this.Output.Append("</title>\r\n");
			this.Output.Append(ResultWriter.Indent1 + "<id>"+BaseUri+this.ResourceName+"/</id>\r\n");
			this.Output.Append(ResultWriter.Indent1 + "<updated>");
			// An atom:updated input overrides the current time.
			bool bIII = (QueryOptions.GetValue("atom:updated", true) != null);
			if(!bIII)
			{
				this.Output.Append(TextUtil.Now());
			}
			else
			{
				this.Output.Append(QueryOptions.GetValue("atom:updated", true));
			}
			this.Output.Append("</updated>\r\n");
            
			bIII = Operation == null;
			if(!bIII)
			{
				this.Output.Append(Operation.GetFeedContent());
			}
            
			this.Output.Append(ResultWriter.Indent1 + "<link rel=\"self\" title=\""+this.ResourceName+"\" href=\""+this.ResourceName+"\" />\r\n");
            
			// Whether a count element is written depends on the version: below V4 it needs
			// odata:inlinecount=allpages, and from V4 it needs odata:count to be true. The value
			// is odata:return_count, or 0 when that is absent.
			string j = "";
			string v = QueryOptions.GetValue("odata:return_count", true);
			bIII = !(ProtocolVersion < ResultWriter.VersionV4);
			if(!bIII)
			{
				string z = QueryOptions.GetValue("odata:inlinecount", true);
				bIII = !DataHelper.EqualsIgnoreCase(z, "allpages");
				if(!bIII)
				{
					j = "<m:count>" + (v == null ? "0" : v) + "</m:count>";
				}
			}
			else
			if(DataHelper.ToBool(QueryOptions.GetValue("odata:count", true), false))
			{
				j = "<m:count>" + (v == null ? "0" : v) + "</m:count>";
			}
            
			bIII = DataHelper.IsNullOrEmpty(j);
			if(!bIII)
			{
				this.Output.Append(ResultWriter.Indent1 + j);
			}
		}
	
		protected internal virtual void WriteEntry(IRequestSettings a, DataItem i)
		{
			// EntryOrdinal counts every row, in both modes, and is the fallback value for keys in
			// BuildKeyPredicate.
			EntryOrdinal++;
			bool bIII = !IsStreaming;
			if(!bIII)
			{
				// In single-entry mode the entry is held in EntryBuffer until WriteFooter runs. A
				// second row marks the writer failed and throws, because a key-based query must
				// match exactly one row.
				bIII = EntryWritten;
				if(!bIII)
				{
					EntryBuffer = "<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>";
					EntryBuffer += BuildEntry(a, i);
					EntryWritten = true;
				}
				else
				{
					base.Failed = true;
					throw new DataAccessException("rsb:dataservices", "Multiple entries found for key-based query.");
				}
			}
			else
			{
				this.Output.Append(BuildEntry(a, i));
				EntryCount++;
				// The buffer is flushed once EntryCount exceeds 150, that is every 151 entries,
				// and the counter then restarts.
				bIII = EntryCount <= 150;
				if(!bIII)
				{
					FlushBuffer(a);
					EntryCount = 0;
				}
			}

		}

		/// <summary>
		/// In feed mode a next link, with &amp; escaped for XML, goes before the closing tag and
		/// the buffer is flushed. In single-entry mode only the buffered entry is written, and
		/// nothing at all if no row arrived.
		/// </summary>
		protected internal virtual void WriteFooter(IRequestSettings a)
		{
			bool i = IsStreaming;
			if(!i)
			{
				string j = this.BuildNextPageLink(a);
				bool v = j != null;
				if(v)
				{
					this.Output.Append("<link rel=\"next\" href=\"").Append(j.Replace("&", "&amp;")).Append("\" />\r\n");
				}
				this.Output.Append("</feed>\r\n");
				FlushBuffer(a);
			}
			else
			{
				i = !EntryWritten;
				if(!i)
				{
					this.Output.Append(EntryBuffer);
					FlushBuffer(a);
				}
			}
		}
		
		/// <summary>
		/// A next link is built only when odata:serverpagingsize is positive and the rows returned
		/// (prov:count) reached that size. For example, size 50, skip 100 and count 50 give
		/// $skip=150, while a count of 30 gives null.
		/// </summary>
		protected internal string BuildNextPageLink(IRequestSettings a)
		{
			int i = DataHelper.ToInt(a.GetInput().GetValue("odata:serverpagingsize", true), 0);
			bool j = i > 0;
			string z;
			if(j)
			{
				int k = DataHelper.ToInt(a.GetInput().GetValue("odata:skip", true), 0);
				int l = DataHelper.ToInt(a.GetInput().GetValue("prov:count", true), 0);
				bool bIII = l < i;
				if(!bIII)
				{
					z = BuildPageUri("$skip", "" + (k+l));
				}
				else
				{
					z = null;
				}
			}
			else
			{
				z = null;
			}
			return z;
		}

		private void BeginFeed(IRequestSettings a, DataItem i)
		{
			// Started is set before the header is written, so a failing header is reported once
			// and not retried on the next row.
			Started = true;
			try{
			WriteFeedHeader(a, i);
			}
			catch(DataAccessException j)
			{
			ReportError(a, j);
			}
		}

		
		/// <summary>
		/// Returns the alias for a lowercased column name. An empty or unknown name gives an empty
		/// string, which callers treat as having no mapping.
		/// </summary>
		protected internal string MapColumnName(string a)
		{
			bool bIII = !(TextUtil.IsEmpty(a)) && ColumnMap.ContainsKey(a);
			string z;
			if(!bIII)
			{
				z = "";
			}
			else
			{
				AtomFeedWriter.ColumnMapping i = (AtomFeedWriter.ColumnMapping) ColumnMap.Get(a);
				z = i.ColumnName;
			}
			return z;
		}

		/// <summary>
		/// Uses the same lookup but returns the declared type; an unmapped column gives an empty
		/// type, which GetEdmType and BuildKeyPredicate treat as string.
		/// </summary>
		protected internal string GetColumnType(string a)
		{
			bool bIII = !(TextUtil.IsEmpty(a)) && ColumnMap.ContainsKey(a);
			string z;
			if(!bIII)
			{
				z = "";
			}
			else
			{
				AtomFeedWriter.ColumnMapping i = (AtomFeedWriter.ColumnMapping) ColumnMap.Get(a);
				z = i.ColumnType;
			}
			return z;
		}

		/// <summary>
		/// Builds BaseUri plus the resource name with one query parameter set. If the parameter
		/// name already occurs after the first character, the text from just before it up to the
		/// next separator is dropped and anything after is kept. The parameter is then added after
		/// ?, or after the separator when a ? remains.
		/// </summary>
		private string BuildPageUri(string a, string i)
		{
			StringBuilderWrapper j = new StringBuilderWrapper();
			string k = TextUtil.Escape(BaseUri) + TextUtil.Escape(this.ResourceName);
			int l = k.IndexOf(a);
			bool m = l <= 0;
			if(!m)
			{
				int n = k.IndexOf("&;", l+1);
				j.Append(StringHelper.Substring(k, 0, l-1));
				bool o = n > l;
				if(o)
				{
					j.Append(StringHelper.Substring(k, n));
				}
			}
			else
			{
				j.Append(k);
			}

			bool p = j.ToString().IndexOf('?') > -1;
			if(p)
			{
				j.Append("&;");
			}
			else
			{
				j.Append("?");
			}
			j.Append(a).Append("=").Append(i);

			string q = j.ToString();
			return q;
		}
		
		/// <summary>
		/// Build an Entry for the passed in result set
		/// </summary>
		private string BuildEntry(IRequestSettings a, DataItem i)
		{
			// EntryBuilder and KeyText are reused for every row, so both are reset first.
			// BuildKeyPredicate must run before the id and the edit link read KeyText.
			EntryBuilder.SetLength(0);
			BuildKeyPredicate(i);
			bool bIII = !IsStreaming;
			if(!bIII)
			{
				EntryBuilder.Append("<entry");
				EntryBuilder.Append(NamespaceAttributes.ToString());
				EntryBuilder.Append(">\n");
			}
			else
			{
				EntryBuilder.Append("<entry>\n");
			}
			EntryBuilder.Append("<title>").Append(KeyValues).Append("</title>");
			EntryBuilder.Append("<id>").Append(TextUtil.Escape(BaseUri) + TextUtil.Escape(this.ResourceName) + this.KeyText.ToString()).Append("</id>");
			bool j = base.SchemaNamespace != null && base.SchemaNamespace.Length > 0;
			if(j)
			{
				EntryBuilder.Append("<category term=\"" + base.SchemaNamespace + "." + this.ResourceName + "\" scheme=\"").Append(SchemeNamespace()).Append("\" />");
			}
			// The edit link is written only when at least one key column has a non-empty value in
			// this row.
			bool bI = false;
			for(int z=0; z < KeyColumns.Count() && !bI; z++)
			{
				bI = !(TextUtil.IsEmpty(KeyColumns.Get(z))) && !TextUtil.IsEmpty(i.Get(KeyColumns.Get(z)));
			}
			bIII = !bI;
			if(!bIII)
			{
				EntryBuilder.Append("<link rel=\"edit\" title=\"")
					.Append(this.ResourceName)
					.Append("\" href=\"")
					.Append(this.ResourceName)
					.Append(this.KeyText.ToString())
					.Append("\"/>");
			}
			EntryBuilder.Append("<content type=\"application/xml\">\n")
				.Append(		"\t\t<m:properties>\n");
			ObjectEnumerator y;

			bool aa = !UseSchemaOrder;
			if(!aa)
			{
				y = i.Keys((string)null).Cursor();
			}
			else
			{
				y = ColumnMap.KeyCursor();
			}
			// Each name is mapped to its alias and lowercased before it is checked against
			// SelectedFields. With no selection, or with a * entry, every property is written.
			while(y.HasNext())
			{
				string cl = (string) y.Next();
				bIII = SelectedFields.Count() > 0;
				if(bIII)
				{
					string ac = MapColumnName(cl).ToLower();
					bIII = SelectedFields.ContainsKey("*");
					if(bIII)
					{
						AppendProperty(i, cl);
					}
					else
					{
						bIII = SelectedFields.ContainsKey(ac);
						if(bIII)
						{
							AppendProperty(i, cl);
						}
					}
				}
				else
				{
					AppendProperty(i, cl);
				}
			}
			EntryBuilder.Append("\t\t</m:properties>\n");
			EntryBuilder.Append("</content>\n");
			EntryBuilder.Append("</entry>");
			
			string ab = EntryBuilder.ToString();
			return ab;
		}
		
		/// <summary>
		/// The value is read by column name, then by alias. An empty string in a non-string Edm
		/// type counts as null and is written as a self-closing element with m:null="true". Other
		/// values pass through FormatValue and are XML-escaped. When UseSchemaOrder is false, the
		/// element is named by the alias.
		/// </summary>
		private void AppendProperty(DataItem i, string cl)
		{
			string aa = i.Get(cl);
			bool bIII = aa != null;
			if(!bIII)
			{
				aa = i.Get(MapColumnName(cl));
			}
			string bb = GetEdmType(cl);
			bIII = UseSchemaOrder;
			if(!bIII)
			{
				cl = MapColumnName(cl);
			}
			
			EntryBuilder.Append("<d:").Append(cl);

			bIII = TextUtil.IsEmpty(bb);
			if(!bIII)
			{
				bIII = !("".Equals(aa)) || bb.Equals(ProtocolVersion < ResultWriter.VersionV4 ? ResultWriter.EdmString : ResultWriter.EdmStringV4);
				if(!bIII)
				{
					aa = null;
				}
				EntryBuilder.Append(" m:type=\"").Append(bb).Append("\"");

				bIII = aa != null;
				if(!bIII)
				{
					EntryBuilder.Append(" m:null=\"true\"");
				}
				else
				{
					aa = FormatValue(aa, bb, ProtocolVersion);
				}
			}
			
			bIII = aa != null;
			if(!bIII)
			{
				EntryBuilder.Append("/>");
			}
			else
			{
				EntryBuilder.Append(">").Append(TextUtil.Escape(aa)).Append("</d:").Append(cl).Append(">");
			}
		}
		
		
		/// <summary>
		/// Translate the value into an OData Atom equivalent
		/// </summary>
		public static string FormatValue(string a, string b, double c)
		{
			// Date and date-time values are reparsed with the invariant culture: the Edm date type
			// gives yyyy-MM-dd, and date-time adds the time to four fractional digits plus the
			// offset. Boolean values become true or false, and anything ToBool cannot read as true
			// becomes false. Other types pass through unchanged.
			bool bIII;
			bIII = !b.Equals(c < ResultWriter.VersionV4 ? ResultWriter.EdmDateTime : ResultWriter.EdmDateTimeV4) && !b.Equals(ResultWriter.EdmDate);
			string cl;
			if(!bIII)
			{
				LocalTimeValue aa = LocalTimeValue.Parse(a, false, CultureInfo.InvariantCulture);
				cl = aa.Format((b.Equals(ResultWriter.EdmDate)) ? "yyyy-MM-dd" : "yyyy-MM-dd'T'HH:mm:ss.ffffzzz");
			}
			else
			{
				bIII = !b.Equals(c < ResultWriter.VersionV4 ? ResultWriter.EdmBoolean : ResultWriter.EdmBooleanV4);
				if(!bIII)
				{
					a = DataHelper.ToBool(a, false) ? "true" : "false";
				}
				cl = a;
			}
			return cl;
		}

		/// <summary>
		/// Set once the single entry is buffered; a second entry then throws.
		/// </summary>
		private bool EntryWritten = false;

		protected internal DataItem QueryOptions = null;
		private string EntryBuffer = "";

		protected internal string BaseUri = "";
		protected internal string ResourceName = "";
		protected internal bool IsStreaming = false;
		private string HttpMethod = null;
		protected internal ConnectionSettings SelectedFields = new ConnectionSettings();
		private StringBuilderWrapper EntryBuilder = new StringBuilderWrapper();
		private StringBuilderWrapper NamespaceAttributes = new StringBuilderWrapper();
		protected internal StringBuilderWrapper KeyText = new StringBuilderWrapper();
		internal string KeyValues = "";
		protected internal ConnectionSettings ColumnMap = new ConnectionSettings();
		private ItemList<string> KeyColumns = new ItemList<string>();
		protected internal int EntryCount = 0;
		protected internal int EntryOrdinal = 0;

		/// <summary>
		/// -1 means no limit, and 0 suppresses all entries.
		/// </summary>
		protected internal int TopCount = -1;
		protected internal bool HeaderFlushed = false;
		protected internal bool UseSchemaOrder = false;

		/// <summary>
		/// The value stored in ColumnMap: the alias used as the element name, and the declared data
		/// type.
		/// </summary>
		protected internal sealed class ColumnMapping
		{
			public string ColumnName;
			public string ColumnType;

			public ColumnMapping(string a, string i)
			{
				this.ColumnName = a;
				ColumnType = i;
			}
		}
	}
}
