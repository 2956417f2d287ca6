/*
 * Reads a single OData feed in JSON or Atom/XML form and turns it into a one-table SchemaCatalog2
 * describing its columns. SetContentType must run first to pick the parser, and ProcessChars then
 * feeds it text chunks. ProcessEntries records each new column name once in Columns and
 * ColumnStore. BuildFeedDocument runs last: it rethrows any parse error, settles the names, types
 * JSON columns and adds the catalog to the RecordEntry that GetFeed returns.
 */
using System;

namespace Compression
{
	internal class FeedReader2 : ODataService, IMetadataSink, IAtomVisitor, IAggregateSink
	{
		readonly AtomFeedParser parserA;

		readonly JsonValueReader parserB;

		private String StaticEntitySet = null;
		private String FirstTable = null;
		private String FeedUrl = null;
		private String FirstColumn = null;
		private Boolean IsJSON = false;
		private Boolean IsXML = false;
		/// <summary>
		/// Set by the first failure in ProcessChars and only thrown later, from BuildFeedDocument.
		/// </summary>
		private System.Exception exc = null;
		private readonly RecordEntry output = new RecordEntry();
		private readonly EntryList<SortableEntry> Columns = new EntryList<SortableEntry>();
		private readonly LookupTable<string, SortableEntry> ColumnStore = new LookupTable<String, SortableEntry>();
		/// <summary>
		/// Created only for JSON content; ProcessEntries passes it sample values, and
		/// BuildFeedDocument reads it back per column to pick an Edm type.
		/// </summary>
		private ValueCollector SquaredColumns = null;
		private Boolean Sort = false;

		public FeedReader2(IRequestContext connectionStringDictionary)
		{
			Context = connectionStringDictionary;
			parserA = CreateAtomParser(connectionStringDictionary, this);
			parserB = CreateJsonParser(connectionStringDictionary, this);
			if (!StringUtil.Ts(Context.xx("sortFeedURLColumns")))
			{
				Sort = StringUtil.HL(Context.xx("sortFeedURLColumns"), Sort);
			}
		}

		public void SetCollectionFormat(String Schema)
		{
			parserA.z(Schema);
			parserB.c(Schema);
		}
		public void SetBaseUrl(string Table)
		{
			this.SetODataVersion(Table);
		}
		public void SetOptionFlag(bool displayFields)
		{

		}

		public void SetOptionKind(ContentKind a)
		{
			
		}

		public void SetFeedUrl(string DataURL)
		{
			this.FeedUrl = DataURL;
		}
		public void SetContentType(string Format)
		{
			// A format containing json in any letter case selects JSON, while xml or atom is
			// matched case-sensitively. Anything else is kept in Format, which makes ProcessChars
			// record an error.
			if (!StringUtil.Ts(Format) && Format.ToLower().Contains("json"))
			{
				IsJSON = true;
				this.SquaredColumns = new ValueCollector();
			}
			else if (!StringUtil.Ts(Format) && (Format.Contains("xml") || Format.Contains("atom")))
			{
				IsXML = true;
				
			}
			else
			{
				this.Format = Format;
			}
		}

		public override RecordEntry GetFeed()
		{
			return output;
		}
		public void SetNoOpText(String Value)
		{

		}

		public void ProcessChars(char[] text, int start, int length)
		{
			// After the first error every later chunk is ignored, so the stored exception is the
			// earliest one.
			if (exc == null)
			{
				try
				{
				
					if (IsJSON)
					{
						
						if (parserB != null)
						{
							parserB.k(text, start, length);
						}
					}
					else if (IsXML)
					{
						parserA.v(text, start, length);
					}
					else
					{
						// Neither format flag is set, so a 500-coded error naming the unrecognised
						// format is recorded instead of parsing.
						exc = ErrorFactory.Q("500", "Invalid markup. Expected xml or json, but instead found [{0}].", this.Format);
					}
				}
				catch (System.Exception e)
				{
					exc = e;
				}
			}
		}
		public void BuildFeedDocument()
		{
			if (exc != null)
			{
				// Coded exceptions are rethrown as they are; any other kind is wrapped with an
				// empty code and the text from StringUtil.yF.
				if (exc is CodedException)
				{
					throw (CodedException)exc;
				}
				throw new CodedException("", StringUtil.yF(exc));
			}


			// Without an entity set from the feed, the last URI segment of FeedUrl names it, and
			// the table name falls back to that too.
			if (this.StaticEntitySet == null && this.FeedUrl != null)
			{
				StaticEntitySet = ODataFormatter.GetLastUriSegment(this.FeedUrl);
			}

			if (this.FirstTable == null)
			{
				this.FirstTable = this.StaticEntitySet;
			}

			if (IsJSON)
			{
				foreach (SortableEntry kVpair in Columns)
				{
					// get Type of Column
					int h = SqlTypeNameMapper.k(SquaredColumns.m(kVpair.SortKey));
					// The label becomes the Edm name for the code that SqlTypeNameMapper.k returns
					// on what SquaredColumns.m holds for this column.
					kVpair.Label = ToEdmType(h);
				}

				FirstColumn = parserB.GetCurrentPath();
			}

			SchemaCatalog2 Schema = new SchemaCatalog2();

			SchemaElement ColumnOutputState = new SchemaElement();
			ColumnOutputState.Alias = this.FirstTable;
			ColumnOutputState.Properties = Columns;
			ColumnOutputState.PropertyMap = ColumnStore;

			CaseInsensitiveNameComparer TableOutputState = new CaseInsensitiveNameComparer();
			TableOutputState.Name = StaticEntitySet;
			TableOutputState.Namespace = this.FirstTable;
			if (FirstColumn != null)
			{
				TableOutputState.Annotations.T("feedpotentialxpath", FirstColumn);
			}
			TableOutputState.Parent = ColumnOutputState;
			// The entity type is keyed by the table name, and the CaseInsensitiveNameComparer
			// entry by the entity set name, pointing back through Parent. Each call adds another
			// catalog to output.Entries.
			Schema.EntityTypes.T(this.FirstTable, ColumnOutputState);
			Schema.Associations.T(StaticEntitySet, TableOutputState);
			EntryList<CaseInsensitiveNameComparer> dt = new EntryList<CaseInsensitiveNameComparer>();
			dt.Add(TableOutputState);
			Schema.Parameters = dt;
			output.Entries.Add(Schema);
		}
		public void OnDocumentStart()
		{



		}

		public void SetRequestContext(IRequestContext o)
		{
			
		}

		public void ProcessEntries(RowList<BatchResponse> Element)
		{
			
			RowData DocumentContext = new RowData("anonymous", true, false);
			// Only the first element of Element is read; its j() result seeds the anonymous row
			// that property names come from.
			DocumentContext.pp(((RowResult)Element.pM(0)).j(), true);

			BatchResponse state = new RowResult(DocumentContext);

			BatchPartList Columnsordered = new BatchPartList();
			BatchPartList potentialJSONPredicateOrdered = new BatchPartList();

			foreach(String currentPropertyID in state.MW())
			{
				// Skips names matched by HV against _, EntitySet or CategoryTerm, names containing
				// @, and names already in ColumnStore, so a column seen in an earlier entry is not
				// added again.
				if (!(StringUtil.HV(currentPropertyID, "_") || currentPropertyID.Contains("@") || StringUtil.HV(currentPropertyID, "EntitySet") || StringUtil.HV(currentPropertyID, "CategoryTerm") || this.ColumnStore.ContainsKey(currentPropertyID)))
				{
					if (state.dC(currentPropertyID + "_*").Length == 0)
					{
						SortableEntry Column = new SortableEntry();
						Column.SortKey = currentPropertyID;

						if (IsXML)
						{
							// Atom columns take their type from the @type attribute, with
							// Edm.String passed to Hn as the default.
							Column.Label = StringUtil.Hn(state.dI(currentPropertyID + "@type"), "Edm.String");
						}
						else if (IsJSON)
						{
							Column.IsExpanded = true;
							if (state.dF(currentPropertyID) == 1)
							{
								// JSON columns get their type later, in BuildFeedDocument; here
								// only names for which dF returns 1 pass their value to
								// SquaredColumns.
								SquaredColumns.j(currentPropertyID, state.dI(currentPropertyID));
							}
						}

						if (Sort)
						{
							Columnsordered.Add(Column);
							potentialJSONPredicateOrdered.Add(state.dn(currentPropertyID));
						}
						else
						{
							Columns.Add(Column);
						}

						ColumnStore.T(currentPropertyID, Column);
					}
				}
			}

			if (Sort && Columnsordered.G() > 0)
			{
				// With sorting on, this call's new columns are ordered by StringUtil.D using their
				// dn values, then appended after columns kept by earlier calls.
				foreach (object Column in StringUtil.D(Columnsordered, potentialJSONPredicateOrdered))
				{
					Columns.Add((SortableEntry)Column);
				}
			}

			if (IsXML)
			{
				String Label = state.pt("CategoryTerm", 0);

				if (this.FirstTable == null && !StringUtil.Ts(Label))
				{
					if (Label.Contains("."))
					{
						// A dotted category term such as Ns.Customer gives Customer; only the
						// last part is kept.
						this.FirstTable = Label.Substring(Label.LastIndexOf('.') + 1);
					}
					else
					{
						this.FirstTable = Label;
					}
				}

				if (this.StaticEntitySet == null && !StringUtil.Ts(state.pt("EntitySet", 0)))
				{
					StaticEntitySet = state.pt("EntitySet", 0);
				}
			}
			
		}

		private static AtomFeedParser CreateAtomParser(IRequestContext settings, IAtomVisitor debugOutputContext)
		{
			AtomFeedParser output = new AtomFeedParser(settings);
			
			output.B(true);
			output.aF(debugOutputContext);
			output.aa(1);
			output.y(false);
			output.c(!StringUtil.Ts(settings.xx("CollectionFormat")) ? settings.xx("CollectionFormat") : "xml");
			ColumnSchema SchemaPath = new ColumnSchema();
			// These mappings supply the EntitySet and CategoryTerm names that ProcessEntries reads
			// for naming and excludes from the columns.
			SchemaPath.m("/feed/title", "EntitySet");
			SchemaPath.m("/feed/entry/category@term", "CategoryTerm");
			output.T(SchemaPath, "/feed/entry/content/properties", true);
			return output;
		}

		private static JsonValueReader CreateJsonParser(IRequestContext settings, IAggregateSink debugOutputContext)
		{
			JsonValueReader output = new JsonValueReader(settings);
			output.h(true);
			output.f(debugOutputContext);
			
			output.N(1);
			output.Ke(false);
			output.X(false);
			output.KS(3);

			output.KA(!StringUtil.Ts(settings.xx("CollectionFormat")) ? settings.xx("CollectionFormat") : "json");

			// List-view mode turns on when HV matches the _op setting against odataadoListViews.
			output.SetFiltering(StringUtil.HV(settings.MV().dI("_op"), "odataadoListViews"));

			RowList<String> SchemaPath = new RowList<String>();
			SchemaPath.Add("/json/value");
			String FeedPotentialSchemaPath = settings.xx("FeedPotentialXpath");
			// A configured FeedPotentialXpath becomes a second schema path unless HV matches it
			// against /json/value.
			if (!StringUtil.Ts(FeedPotentialSchemaPath) && !StringUtil.HV(FeedPotentialSchemaPath, "/json/value"))
			{
				SchemaPath.Add(FeedPotentialSchemaPath);		
			}

			output.c(null, SchemaPath, true);
			return output;

		}

		/// <summary>
		/// Maps a code from SqlTypeNameMapper.k to an Edm type name; 15 and 8 share Edm.Double, and
		/// any unlisted code yields Edm.String.
		/// </summary>
		private static String ToEdmType(int d)
		{

			if (d == 11) // int
			{
				return "Edm.Int32";
			}
			else if (d == 12) // long
			{
				return "Edm.Int64";
			}
			else if (d == 10) // short
			{
				return "Edm.Int16";
			}
			else if (d == 3) // boolean
			{
				return "Edm.Boolean";
			}
			else if (d == 15 || d == 8) // double
			{
				return "Edm.Double";
			}
			else if (d == 7) // decimal
			{
				return "Edm.Decimal";
			}
			else if (d == 17) // time 
			{
				return "Edm.Time";
			}
			else if (d == 6)
			{
				return "Edm.DateTime";
			}
			else if (d == 5) // date
			{
				return "Edm.Date";
			}
			else if (d == 1) // byte
			{
				return "Edm.Binary";
			}
			else
			{
				return "Edm.String";
			}
		}


	}

	internal sealed class JsonValueReader : JsonFormat, IReaderHandler
	{
		private Boolean IsODataAdoListViews = false;
		private Boolean ListWrapControlSymbol = false;
		private PathStack pathStack = new PathStack(new ByteEncoder(2, 1));
		public JsonValueReader(IRequestContext connectionStringDictionary) : base(connectionStringDictionary) { }
		
		public void SetFiltering(Boolean value)
		{
			this.IsODataAdoListViews = value;
		}
		public String GetCurrentPath()
		{
			if (StringUtil.Ts(pathStack.ToString()))
			{
				return null;
			}
			else
			{
				return pathStack.ToString();
			}
		}
		public void HandleValue(String text)
		{
			
			// In list-view mode, values build up pathStack until the first [ is seen, and { is
			// never pushed. After that no values are recorded, and none reach the base handler.
			if (this.IsODataAdoListViews)
			{
				if (!ListWrapControlSymbol)
				{
					if (text.Equals("["))
					{
						ListWrapControlSymbol = true;
					}
					else if (!text.Equals("{"))
					{
						pathStack.c(text);
					}
				}
			}
			else
			{
				base.qR(text);
			}
						
			
		}
		public void HandleSpecialToken(String text)
		{

			if (!this.IsODataAdoListViews)
			{
				base.qV(text);
			}
			
		}
		public void HandleEndToken(string text)
		{

			if (this.IsODataAdoListViews)
			{
				// Before the first [, each end token other than ] and } calls pathStack.G(); once
				// [ has been seen, the stack is left as it is.
				if (!(ListWrapControlSymbol || text.Equals("]") || text.Equals("}")))
				{

					pathStack.G();
				}
			}
			else
			{
				base.qI(text);
			}

		}
	}
}
