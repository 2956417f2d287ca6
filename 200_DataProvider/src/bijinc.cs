/*
 * Reads an XML change script into SyncBlock objects and turns each before and after pair into one
 * SQL command. ChangeScriptReader handles the parser's events. Element start and end events drive
 * a state machine in itemType, fill one CommandBuilder per pair inside each sync block, and
 * collect column values as ParamPair lists. CommandBuilder picks delete, update, insert or upsert
 * from which lists are filled, and numbers its parameters. Registry2 is a list keyed by name, and
 * ViewBase supplies the per-file lock that the view reader and writer share.
 */
using System;

namespace DataProvider
{
	internal class Registry2<TEntry>
	{

		/// <summary>
		/// Names are compared without regard to case, and the first entry for a name wins:
		/// registering "Foo" after "foo" is ignored. The dictionary serves only as a set, so every
		/// key maps to the same static object.
		/// </summary>
		public void Register(String name, TEntry en)
		{
			if (!_entriesHash.ContainsKey(name))
			{
				_entriesHash.Add(name, Registry2<TEntry>._syncObj);
				_entries.Add(en);
			}
		}

		public RecordList2<TEntry> GetItems()
		{
			RecordList2<TEntry> ret_val;

			// This is the live list in registration order, not a copy.
			ret_val = _entries;

			return ret_val;
		}


		private System.Collections.Generic.Dictionary<string, Object> _entriesHash = new System.Collections.Generic.Dictionary<string, Object>(System.StringComparer.OrdinalIgnoreCase);
		private RecordList2<TEntry> _entries = new RecordList2<TEntry>();

		private static Object _syncObj = new Object();
	}

	internal class ChangeScriptReader : IFileOperations
	{
		public ChangeScriptReader(String f)
		{
			operation = "";
			operationType = "";

			parser = new SJZ(this, new Object());
			parser.n();

			parser.j("CacheContent=false");

			itemType = 0;

			filePath = f;

			currentText = new SqlBuilder();
		}

		public SyncBlock[] Read()
		{
			// Parsing runs to the end even after an error, because the handlers only skip events.
			// The recorded error is then thrown instead of returning blocks.
			parser.F(filePath);

			if (error != null)
			{
				throw error;
			}

			SyncBlock[] ret_val;

			ret_val = items.ToTypedArray(typeof(SyncBlock));

			return ret_val;
		}

		public void AppendText(String data)
		{
			// Text is gathered only inside a table row (itemType 3). currentText is set to null at
			// every element end, so each column value starts fresh.
			if (itemType == 3)
			{
				if (currentText == null)
				{
					currentText = new SqlBuilder();
				}

				currentText.NM(StringUtil.vc(data));
			}
		}

		public void OnComment(String name)
		{
		}

		public void OnElementEnd(String qName, String lName, String uri, bool simple)
		{
			String localName;

			if (error != null)
			{
				return; // skip all future processing until flag is cleared
			}

			localName = getSchemaName(lName);

			// When the column element named in operation closes, its text is stored with the type
			// read at its start. If no text arrived, the value is the empty string.
			if (itemType == 3 && StringSlicer.I(localName, operation))
			{
				if (operations != null)
				{
					string text = currentText == null ? "" : currentText.ToString();
					operations.Add(new ParamPair(operation, text, operationType));
				}
			}
			else if (StringSlicer.I(localName, "after"))
			{
				if (currentItem != null)
				{
					// Clearing current after </after> makes the next <before> or <after> start a
					// new CommandBuilder, so each pair maps to one command.
					currentItem.current = null;
				}

				itemType = 2; // 'after' seen
			}
			else if (StringSlicer.I(localName, "before"))
			{
				itemType = 1; // 'before' seen
			}
			else if (StringSlicer.I(localName, "sync"))
			{
				currentItem = null;
				operations = null;
				// Back at itemType 0, elements outside sync are ignored instead of flagged.
				itemType = 0;
			}

			currentText = null;
		}

		public void OnProcessingInstruction(String data)
		{
		}

		public void OnErrorCode(int eventType, String name)
		{
		}

		public void OnStartTag(string tableName, string[] columnNames)
		{
		}

		public void OnWhitespace(String data)
		{
		}

		public void OnEntity(String name)
		{
		}

		public void OnEvdefen(String data)
		{
		}

		public void OnAttribute(string name, string value)
		{
		}

		public void OnElementStart(String qName, String lName, String uri, bool simple)
		{
			if (error != null)
			{
				return; // skip all future processing until flag is cleared
			}

			String localName = getSchemaName(lName);

			if (StringSlicer.I(localName, "after"))
			{

				// An <after> that follows a <before> reuses that CommandBuilder. A lone <after>
				// gets a new one and, having no befores, builds an insert.
				if (currentItem.current == null)
				{
					currentItem.current = currentItem.AddItem();
				}

				itemType = 2;

				if (!currentItem.current.useUpsert)
				{
					// Looks for an attribute whose decoded name matches "isupsert" through
					// StringUtil.tA and whose value passes StringUtil.tX. The first hit sets
					// useUpsert, and any attribute that throws is skipped.
					for (int c = 0; c < parser.K(); ++c)
					{
						try
						{
							if (StringUtil.tA(decodeXMLParam(parser.o(c)), "isupsert") && StringUtil.tX(StringUtil.vc(parser.Y(c)), false))
							{
								currentItem.current.useUpsert = true;

								break;
							}
						}
						catch (System.Exception)
						{ /* ignore -- unexpected attribute */ }
					}
				}
			}
			else if (StringSlicer.I(localName, "before"))
			{
				// Every <before> starts a new CommandBuilder. If the previous pair had no <after>,
				// that builder keeps only befores and builds a delete.
				currentItem.current = currentItem.AddItem();

				itemType = 1;
			}
			else if (StringSlicer.I(localName, "sync"))
			{
				currentItem = new SyncBlock();

				items.Add(currentItem);

				itemType = 4;
			}
			else if (itemType == 2 || itemType == 1)
			{

				// current is null here when </after> has closed a pair and a table row follows
				// before any new <before> or <after>. The error is recorded and later thrown by
				// Read.
				if (currentItem.current == null)
				{
					error = new Exception(
				"The <before> and <after> blocks must be contained in <sync> blocks. More than one set of <before> and <after> blocks must appear in pairs. Error Position: (" +
						parser.p + "," + parser.H() + ").");
				}
				else
				{
					bool hasParams = false;
					CommandBuilder opItem;
					string tname;

					opItem = currentItem.current;

					tname = opItem.table;

					// The qualified form needs exactly three attributes, in the order catalog,
					// schema, name. For example, <table catalog="c" schema="s" name="t"/> fills
					// all three parts, and these attributes are not taken as columns.
					if ("table".Equals(localName) &&
						parser.K() == 3 &&
						"catalog".Equals(decodeXMLParam(parser.o(0))) &&
						"schema".Equals(decodeXMLParam(parser.o(1))) &&
						"name".Equals(decodeXMLParam(parser.o(2))))
					{
						hasParams = true;
					}

					if (hasParams)
					{
						opItem.catalog = StringUtil.vc(parser.Y(0));

						opItem.schema = StringUtil.vc(parser.Y(1));

						opItem.table = StringUtil.vc(parser.Y(2));

						opItem.isQualified = true;
					}
					else if (tname.Length == 0)
					{
						opItem.table = localName;
					}
					else if (!StringSlicer.I(tname, localName))
					{
						error = new Exception(
						"The table name does not match. Expected: [" +
							tname + "]. Error Position: (" + parser.p + "," + parser.H() + ").");
					}

					if (itemType == 2)
					{
						operations = opItem.afters;
					}
					else
					{
						operations = opItem.befores;
					}

					// Attributes become column values with an empty type, e.g. <users id="1"/>
					// adds ("id", "1", "").
					if (!hasParams)
					{
						for (int pos = 0, mx = parser.K(); pos < mx; ++pos)
						{
							operations.Add(new ParamPair(decodeXMLParam(parser.o(pos)), StringUtil.vc(parser.Y(pos)), ""));
						}
					}

					itemType = 3; // element read
				}
			}
			else if (itemType == 3)
			{
				// A child of the table row names a column. Its text arrives through AppendText and
				// is stored when the element ends.
				operation = localName;

				operationType = parser.K("type");
			}
			else if (itemType != 0)
			{
				error = new Exception("Unexpected element encountered: [" + lName + "]");
			}
		}

		public void OnDeclaration(string name, string value)
		{
		}

		private static String getSchemaName(String name)
		{
			String local = name;
			int nix;
			// Only names that contain a colon change, going through StringSlicer.j from the
			// position after the first colon.
			if ((nix = local.IndexOf(':')) > -1)
			{
				local = StringSlicer.j(name, nix + 1);
			}

			return local;
		}

		// decode NCNames ...
		private static String decodeXMLParam(String name)
		{
				// XmlConvert.DecodeName turns escapes such as _x0020_ back into characters, so
				// "first_x0020_name" becomes "first name".
				return System.Xml.XmlConvert.DecodeName(name);
		}

		/// <summary>
		/// 0 outside sync, 4 inside sync, 1 and 2 inside or just after before and after, 3 inside a
		/// table row whose children are columns.
		/// </summary>
		private int itemType;
		private SJZ parser;
		private System.Exception error;
		private SqlBuilder currentText;
		private RecordList2<ParamPair> operations;
		private String filePath = null;
		private String operation;
		private String operationType;
		private RecordList2<SyncBlock> items = new RecordList2<SyncBlock>();
		private SyncBlock currentItem = null;
	}

	class ParamPair
	{
		public ParamPair(String column, String value, String typeName)
		{
			this.column = column;
			this.value = value;
			this.typeName = typeName;

		}

		public String column, value, typeName;
	}

	/// <summary>
	/// Holds one sync block's CommandBuilders in document order. current is the one that before and
	/// after elements are filling.
	/// </summary>
	class SyncBlock
	{

		public int GetCount()
		{
			int ret_val;

			ret_val = items.Length();

			return ret_val;
		}

		public CommandBuilder GetItem(int ix)
		{
			CommandBuilder ret_val;

			ret_val = items.GetAt(ix);

			return ret_val;
		}

		public CommandBuilder AddItem()
		{
			CommandBuilder item = new CommandBuilder();
			items.Add(item);

			CommandBuilder ret_val;

			ret_val = item;

			return ret_val;
		}

		private RecordList2<CommandBuilder> items = new RecordList2<CommandBuilder>();
		public CommandBuilder current = null;
	}

	class CommandBuilder
	{

		/**
		* Get the SQL statement represented by the containing element
		*  
		* @return String containing the built SQL command
		*/
		public String Build()
		{
			String ret_val;

			ret_val = BuildWith(null);

			return ret_val;
		}

		/**
		* Get the SQL statement represented by the containing element
		*  
		* @param provider the formatter used to write the statement
		* @return String containing the built SQL command
		*/
		public String BuildWith(IdentifierFormatter provider)
		{
			ColumnSchemaRow command;
			String commandText;

			// The command kind follows from the lists. No afters gives a delete. Befores plus
			// afters without upsert give an update. Afters alone, or with upsert, give an insert
			// or an upsert.
			if (afters.Length() == 0 && befores.Length() == 0)
			{
				throw new System.Exception("Unable to execute command: either 'after' or 'before' must be present.");
			}

			if (afters.Length() == 0)
			{
            command = this.BuildDelete();
			}
			else if (!useUpsert && befores.Length() != 0)
			{
            command = this.BuildUpdate();
			}
			else
			{
            command = this.BuildInsert();
			}

			if (provider == null)
			{
				provider = IdentifierFormatter.I();

			}
			commandText = provider.Ak(command);

			return commandText;
		}

		private ColumnSchemaRow BuildUpdate()
		{

			QualifiedName nestedTableName;

			ItemList2<SqlNode> columns = new ItemList2<SqlNode>();

			ParamPair entry;

			ItemEnumerator<ParamPair> afterIter = afters.CreateEnumerator();

			
			/*
			 * Only columns whose value differs from the before table are set
			 */
            while (afterIter.MoveNext())
			{
				entry = afterIter.get_Current();

				String svalue = entry.value;

				bool unchanged = false;

				ItemEnumerator<ParamPair> beforeIter = befores.CreateEnumerator();
				
				while (beforeIter.MoveNext())
				{
					ParamPair beforeEntry = beforeIter.get_Current();

					// Columns match by exact, case-sensitive equality on the raw strings. For
					// example, befores id=1, name=a and afters id=1, name=b set only name = @_0
					// with _0 = b, and make_dictionary then adds id = @_1 AND name = @_2.
					if (beforeEntry.column.Equals(entry.column))
					{
						String vname = beforeEntry.value;

						if (vname.Equals(svalue))
						{
							unchanged = true;
						}

						break;
					}
				}

				// value not changed, so skip
				if (unchanged)
				{
					continue;
				}

				// Keys continue from parameters.Length(), and parameters is never cleared. A
				// second Build therefore numbers on from where the first stopped and adds to the
				// same list.
				int key = parameters.Length();

				columns.Add(new ColumnExpression(Unquote(entry.column), new ValueExpression("@_" + key)));

				parameters.Add(new ParamPair("_" + key, Unquote(entry.value), entry.typeName));
			}

			if (isQualified)
			{
				String nTableString;
				
				nTableString = (StringUtil.vO(table) ? null : table);

				// Parts for which StringUtil.vO holds are passed as null.
				nestedTableName = QualifiedName.BeginWithParts((StringUtil.vO(catalog) ? null : catalog), (StringUtil.vO(schema) ? null : schema), nTableString).GetAlias();
			}
			else
			{
				nestedTableName = QualifiedName.Begin(table).GetAlias();
			}

			UpdateStatement2 com2;
			
			com2 = new UpdateStatement2(null);

			com2.yu(nestedTableName);
			
			com2.SetWhere(make_dictionary());
			
			com2.SetColumns(columns);

			return com2;
		}

		private ColumnSchemaRow BuildInsert()
		{
			QualifiedName nestedTableName;

			ItemList2<SqlNode> columns = new ItemList2<SqlNode>();

			ParamPair entry;

			ItemEnumerator<ParamPair> afterIter = afters.CreateEnumerator();
			while (afterIter.MoveNext())
			{
				entry = afterIter.get_Current();

				int key = parameters.Length();

				columns.Add(new ColumnExpression(Unquote(entry.column), new ValueExpression("@_" + key)));

				parameters.Add(new ParamPair("_" + key, Unquote(entry.value), entry.typeName));
			}

			if (isQualified)
			{
				String nTableString;
				
				nTableString = (StringUtil.vO(table) ? null : table);
				
				nestedTableName = QualifiedName.BeginWithParts((StringUtil.vO(catalog) ? null : catalog), (StringUtil.vO(schema) ? null : schema), nTableString).GetAlias();
			}
			else
			{
				nestedTableName = QualifiedName.Begin(table).GetAlias();
			}

			// Upsert and plain insert take the same columns and parameters; only the statement
			// type differs.
			if (useUpsert)
			{
				UpsertStatement2 wm;

				wm = new UpsertStatement2(null);

				wm.yu(nestedTableName);

				wm.SetColumns(columns);
				
				return wm;
			}
			else
			{
				SqlLiteralValue wL;
				
				wL = new SqlLiteralValue(null);
				
				wL.yu(nestedTableName);

				wL.SetColumns(columns);

				return wL;
			}
		}

		internal protected static String Unquote(String param)
		{
			String ret_val;
			// Only values longer than two characters that start and end with a double quote go
			// through StringSlicer.g. A bare pair of quote marks, length 2, comes back unchanged.
			if (param.Length > 2 && param.StartsWith("\"") && param.EndsWith("\""))
			{
				ret_val = StringSlicer.g(param, 1, param.Length - 1);
			}
			else
			{
				ret_val = param;
			}
			return ret_val;
		}

		private ColumnSchemaRow BuildDelete()
		{
			ParameterNode deleteStatement = new ParameterNode(null);

			QualifiedName nestedTableName;

			if (isQualified)
			{
				String nTableString;

				nTableString = (StringUtil.vO(table) ? null : table);

				nestedTableName = QualifiedName.BeginWithParts((StringUtil.vO(catalog) ? null : catalog), (StringUtil.vO(schema) ? null : schema), nTableString).GetAlias();
			}
			else
			{
				nestedTableName = QualifiedName.Begin(table).GetAlias();
			}

			deleteStatement.yu(nestedTableName);
			
			// befores is never empty here: BuildWith throws when both lists are empty and calls
			// this only when afters is empty.
			deleteStatement.SetWhere(make_dictionary());

			ColumnSchemaRow ret_val;

			ret_val = deleteStatement;

			return ret_val;
		}

		// convert the before values into the where condition and its parameters
		private Predicate make_dictionary()
		{
			// Each before value adds one equality, nested to the left: for a, b, c this gives ((a
			// = @_0 AND b = @_1) AND c = @_2). With no befores the result is null, which neither
			// caller reaches.
			Predicate fields = null;

			ParamPair item;

			ItemEnumerator<ParamPair> beforeIter = befores.CreateEnumerator();
			while (beforeIter.MoveNext())
			{
				item = beforeIter.get_Current();

				int key = parameters.Length();
				
				if (fields == null)
				{
					fields = new ComparePredicate(new ColumnExpression(Unquote(item.column)), ComparisonKind.Equal, new ValueExpression("@_" + key));
				}
				else
				{
					fields = new BinaryPredicate(fields, CompareOperator.And, new ComparePredicate(new ColumnExpression(Unquote(item.column)), ComparisonKind.Equal, new ValueExpression("@_" + key)));
				}

				parameters.Add(new ParamPair("_" + key, Unquote(item.value), item.typeName));
			}

			
			return fields;
		}

		public String catalog = "";
		public String schema = "";
		public String table = "";

		public RecordList2<ParamPair> befores = new RecordList2<ParamPair>();
		public RecordList2<ParamPair> afters = new RecordList2<ParamPair>();
		public RecordList2<ParamPair> parameters = new RecordList2<ParamPair>();

		public bool useUpsert = false;
		public bool isQualified = false;
	}

	class ViewBase
	{

		// file we are reading or writing
		internal protected String viewName;


		// logger to report to
		internal protected Logger logger;


		public ViewBase(String path, Logger host)
		{
			this.viewName = path;

			logger = host;
		}


		// lock shared by all readers and writers of the same file
		internal protected SyncLock GetView()
		{
			String cacheKey;
			SyncLock file;

			// The key comes from StringUtil.CP(viewName, true). The static cache hands back the
			// same SyncLock for the same key, so a reader and a writer of one file share a lock.
			cacheKey = StringUtil.CP(viewName, true);

			if (_mruCacheFiles.ContainsKey(cacheKey))
			{
				file = _mruCacheFiles.j(cacheKey);
			}
			else
			{
				file = new SyncLock(0, cacheKey);
				
				_mruCacheFiles.I(cacheKey, file);
			}

			return file;
		}

		// our cache
		private static ConnectionProperties<String, SyncLock> _mruCacheFiles = new ConnectionProperties<String, SyncLock>();
	}
}
