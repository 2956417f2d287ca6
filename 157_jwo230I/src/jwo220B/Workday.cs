/*
 * Holds the concurrent fetch machinery and the column builder for report tables.
 * AsyncConnectionHandler runs one request per item on worker connections wrapped in
 * AsyncQueryWorker, and passes every returned row to a MoN query object.
 * SysTableColumnsQueryParameter and AsyncReportFieldQueryParameter are the two query objects
 * MetadataProcessor uses: one fetches extra pages of fields, the other runs the field lookup
 * batches. SysTableColumnsColumnComparer orders the final columns. ReportMetadataProcessor reads
 * an XML schema from the report URL and builds data columns from its entry type and prompt
 * pseudo-columns from its parameters type.
 */
using System;
using System.Collections.Generic;

using System.Data.Common;

using Microsoft.VisualBasic;
using System.Collections;

namespace jwo220B
{
	#region Class AsyncConnectionHandler
	/// <summary>
	/// Runs a list of requests with at most maxthreads in flight, and consumes their results
	/// strictly in list order.
	/// </summary>
	internal class AsyncConnectionHandler<T>
	{
		private int maxthreads;
		private int _HttpTimeout;
		private int pagesize;

		public AsyncConnectionHandler(int maxThreads, int httpTimeout, int pageSize)
		{
			maxthreads = maxThreads;
			_HttpTimeout = httpTimeout;
			pagesize = pageSize;
		}

		/// <summary>
		/// Works as a sliding window over offsets. built counts the requests started, start is the
		/// request being drained, and index % maxthreads gives each request its slot in
		/// connections. With maxthreads 10 and 25 offsets, requests 0 to 9 start first; once every
		/// row of request 0 has been read through WY and WS, request 10 takes slot 0, and so on.
		/// Each row goes to query.YZ with the offset of the request that produced it.
		/// </summary>
		public void Process(JGI connection, JID props, MoN<T> query, qCC<T> offsets)
		{
			int start = 0;
			int built = 0;
			JIY[] connections = new JIY[maxthreads];
			JID myResult;
			JIY myConnection;
			T initialOffset;
			JID fetchedResult;

			try
			{
				while (start < offsets.CW())
				{
					//	spin up threads until the window of maxthreads is full...
					while (built < (start + maxthreads) && built < offsets.CW())
					{
						myResult = connection.NE();

						//	pass the message to the worker thread
						tx.wz(props, myResult, false);

						//	use the query function to tell the worker what this particular request should fetch.
						query.YE(myResult, offsets.YI(built));

						//	create a thread which will call the function specified on the query with the property bag specified.
						myConnection = connection.ta(new AsyncQueryWorker<T>(query), myResult);
						// The handler's timeout and page size are applied to every worker
						// connection.
						myConnection.NK(_HttpTimeout);
						myConnection.NJ(pagesize);
						myConnection.NM(1);
						myConnection.aZ(0);
						// The window condition keeps built below start + maxthreads, so the
						// request that last held this slot, number built - maxthreads, has already
						// been drained.
						connections[built % maxthreads] = myConnection;

						built += 1;
					}

					initialOffset = offsets.YI(start);

					while (connections[start % maxthreads].WY())
					{
						fetchedResult = connections[start % maxthreads].WS();

						query.YZ(fetchedResult, initialOffset);
					}
					start += 1;
				}
			}
			finally
			{
				// Every slot that was ever filled gets Wr, even after a failure. A UV thrown by
				// one slot is swallowed so the remaining slots are still reached.
				foreach (JIY myConnection_loopVariable in connections)
				{
					myConnection = myConnection_loopVariable;
					if ((myConnection != null))
					{
						try
						{
							myConnection.Wr();
						}
						catch (UV)
						{ }
					}
				}
			}
		}
	}
	#endregion

	#region AsyncQueryWorker

	/// <summary>
	/// Runs on a worker connection: its Ux passes the connection and connection.NI() to the query
	/// object's Sl, which makes the actual request.
	/// </summary>
	internal sealed class AsyncQueryWorker<T> : Vf
	{
		private MoN<T> pQuery;

		public AsyncQueryWorker(MoN<T> query)
		{
			pQuery = query;
		}

		public string Dh()
		{
			string returnValue = null;

			return returnValue;
		}

		public void Ux(JGI connection)
		{
			pQuery.Sl(connection, connection.NI());
		}
	}
	#endregion

	#region SysTableColumnsQueryParameter

	/// <summary>
	/// Fetches one further page of the fields listing per offset and turns each field on it into
	/// columns.
	/// </summary>
	internal sealed class SysTableColumnsQueryParameter : MN, MoN<int>
	{
		private string pCatalogName;
		private string pTableName;
		private string pBaseURL;
		/// <summary>
		/// This is the list MetadataProcessor passed in, so YZ adds rows straight into its
		/// resultColumns.
		/// </summary>
		private qCC<JID> pColumns;

		public SysTableColumnsQueryParameter(string catalogName, string tableName, string baseURL, qCC<JID> columns)
		{
			pCatalogName = catalogName;
			pTableName = tableName;
			pBaseURL = baseURL;
			pColumns = columns;
		}

		/// <summary>
		/// The offset is applied to the base fields URL with MoD.Q, the same call MetadataProcessor
		/// uses for splitRangeMin.
		/// </summary>
		public void YE(JID request, int offset)
		{
			request.YD("URL", MoD.Q(pBaseURL, offset));
		}

		public void YZ(JID result, int offset)
		{
			pColumns.Add(result);
		}

		public void Sl(JGI connection, JID request)
		{
			qCC<string> paths = new qCC<string>();
			paths.Add("/data");
			MoY pager = new MoY();
			try
			{
				pager.k(connection, request, this, paths, null, 2);
			}
			catch (System.Exception ex)
			{
				throw MfS.y("", tx.LY(ex), ex, new object[0]);
			}
		}

		/// <summary>
		/// Handles each field row on the worker. An error aborts; otherwise processProperty expands
		/// the row, and each resulting column is copied into a fresh row and emitted.
		/// </summary>
		public void ql(JGI connection)
		{
			JID myResult = connection.Nx();
			var errorSet = !tx.hB(myResult.aN("@errors.error"));
			if (errorSet)
			{
				throw MfS.s("sys_tablecolumns", myResult.aN("@errors.error"), new object[0]);
			}
			//construct columns
			var fields = MetadataProcessor.processProperty(connection, myResult, pCatalogName, pTableName);
			var i = 0;
			while (i < fields.Length)
			{
				connection.Nx().aI(false);
				//	copy the attributes.
				tx.wz(fields[i], connection.Nx(), false);
				//	add it to the results list.
				connection.NZ();
				i += 1;
			}
		}
	}
	#endregion

	#region SysTableColumnsColumnComparer
	//I prefer to keep the sorting implementation out of the object itself.
	//	key columns first, then required prompts, optional prompts and the remaining columns; ties are sorted by name.
	internal sealed class SysTableColumnsColumnComparer : IComparer
	{
		/// <summary>
		/// Orders first by GetColumnOrder group and then by lower-cased ColumnName through tx.qD. A
		/// UV during the name comparison makes the two columns count as equal.
		/// </summary>
		public int Compare(object x, object y)
		{
			var xColumn = (JID)x;
			var yColumn = (JID)y;

			var xOrder = GetColumnOrder(xColumn);
			var yOrder = GetColumnOrder(yColumn);

			int returnValue = 0;
			if (xOrder == yOrder)
			{
				string xName;
				string yName;
				try
				{
					xName = xColumn.aN("ColumnName");
					yName = yColumn.aN("ColumnName");
					returnValue = tx.qD(xName.ToLower(), yName.ToLower());
				}
				catch (UV)
				{
					returnValue = 0;
				}
			}
			else
				returnValue = xOrder - yOrder;
			return returnValue;
		}

		/// <summary>
		/// workdayID is group 0 and lastFunctionallyUpdated is group 1. A column with a
		/// RESTPromptName goes to 2 or 3 depending on its RESTPromptOptional value, and any other
		/// column to 4. A UV while reading gives 99, which sorts the column last.
		/// </summary>
		private int GetColumnOrder(JID column)
		{
			int returnValue = 0;

			try
			{
				var hasRestPromptName = !tx.hB(column.aN("RESTPromptName"));
				var isOptional = tx.YG(column.aN("RESTPromptOptional"), true);
				var columnName = column.aN("ColumnName");

				if (tx.YN(columnName, "workdayID"))
					returnValue = 0;
				else
					if (tx.YN(columnName, "lastFunctionallyUpdated"))
					returnValue = 1;
				else
						if (hasRestPromptName)
					returnValue = isOptional ? 3 : 2;
				else
					returnValue = 4;
			}
			catch (UV)
			{
				returnValue = 99;
			}

			return returnValue;
		}
	}
	#endregion

	#region AsyncReportFieldQueryParameter
	/// <summary>
	/// Query object for the field lookup batches; its generic item is a complete URL, not an
	/// offset.
	/// </summary>
	internal sealed class AsyncReportFieldQueryParameter : MN, MoN<string>
	{
		//	field alias + whether the field has neither prompts nor a calculation
		public JSY<string, bool> addedFields = new JSY<string, bool>();

		public AsyncReportFieldQueryParameter()
		{

		}

		public void YE(JID request, string offset)
		{
			request.YD("URL", offset);
		}

		/// <summary>
		/// Records, for each returned alias, whether both the prompts and calculation counts are
		/// zero. MetadataProcessor.filterFieldMap reads this value back with e.
		/// </summary>
		public void YZ(JID result, string offset)
		{
			var columnName = result.aN("alias");
			var isPlainField = result.aW("prompts") == 0 && result.aW("calculation") == 0;
			addedFields.A(columnName, isPlainField);
		}

		/// <summary>
		/// The field map flattens each data row so that YZ can read alias, prompts and calculation
		/// by name.
		/// </summary>
		public void Sl(JGI connection, JID request)
		{
			qCC<string> paths = new qCC<string>();
			paths.Add("/data");
			JhN fieldMap = new JhN();
			fieldMap.F("/data/built_InPrompts/id", "prompts");
			fieldMap.F("/data/calculatedFieldFunction/id", "calculation");
			fieldMap.F("/data/WQLAlias", "alias");
			MoY pager = new MoY();
			try
			{
				pager.k(connection, request, this, paths, fieldMap, 2);
			}
			catch (System.Exception ex)
			{
				throw MfS.y("", tx.LY(ex), ex, new object[0]);
			}
		}

		/// <summary>
		/// Rows without an error are emitted unchanged through NZ.
		/// </summary>
		public void ql(JGI connection)
		{
			JID myResult = connection.Nx();
			var errorSet = !tx.hB(myResult.aN("@errors.error"));
			if (errorSet)
			{
				throw MfS.s("sys_tablecolumns", myResult.aN("@errors.error"), new object[0]);
			}
			connection.NZ();
		}
	}
	#endregion

	#region ReportMetadataProcessor
	/// <summary>
	/// Column builder for tables in the Reports schema, reached through MetadataProcessor.
	/// </summary>
	internal class ReportMetadataProcessor : MYq, Vf
	{
		private bool expandObjectIds;
		private qCC<JID> reportColumns;
		/// <summary>
		/// Schema types keyed by namespace plus local name. They resolve element and attribute
		/// types that the parsed member does not carry itself.
		/// </summary>
		private JSY<string, MfC> schemaTypes;

		public ReportMetadataProcessor()
		{
		}

		public void Ux(JGI connection)
		{
			this.WK(connection);
			j = connection;
			string tableName = connection.aM("tablename");
			expandObjectIds = Mra.T(n);
			qxN[] foundTable;

			try
			{
				foundTable = n.qE((string)null, "Reports", tableName);

				if (foundTable.Length == 0)
				{
					throw MfS.s("", "No table found with table name matching: {0}.", new object[] { tableName });
				}
			}
			catch (System.Exception ex)
			{
				throw MfS.y("", tx.LY(ex), ex, new object[0]);
			}

			// A report table must have a ReportURL. The ReportURN serves as the namespace for
			// every schema type lookup.
			string reportURL = foundTable[0].SE("ReportURL");
			if (tx.hB(reportURL))
			{
				throw MfS.s("", "Report view [{0}] did not set a report URL.", new object[] { tableName });
			}

			string reportURN = foundTable[0].SE("ReportURN");
			MD request = B(reportURL, true, null);
			JW response = new JW(request);
			MK reader = new MK();
			string schema;

			try
			{
				try
				{
					schema = reader.F(response);
				}
				catch (System.Exception ex)
				{
					string message = tx.Yv(reader.j(), tx.LY(ex));
					// A not-found failure is not fatal: a warning is logged and a single
					// placeholder column, error_reading_report, is emitted so the table still has
					// a column list. Any other failure is rethrown as UV with the reader's text
					// joined to the exception message through tx.Yv.
					if (message.Contains("not found"))
					{
						IZ logger = n.KU();
						if (logger != null)
						{
							logger.qq(2, "Workday", "Error reading report [{0}] with namespace {1}. Workday says this report exists but it is inaccessible.", new string[] { tableName, reportURN });
						}
						connection.tS("ColumnName", "error_reading_report");
						connection.tS("DataTypeName", "string");
						connection.tS("TableName", foundTable[0].j());
						connection.tS("BaseSchemaName", foundTable[0].u());
						connection.tS("BaseCatalogName", foundTable[0].F());
						connection.NZ();
						return;
					}
					throw new UV("Workday", message, ex);
				}
			}
			finally
			{
				// v is called on the response whether or not reading succeeded.
				response.v();
			}

			Moh typeResolver = new Moh(reportURN);
			MfP parser = new MfP(connection, typeResolver);
			parser.A(schema, reportURN);

			reportColumns = new qCC<JID>();
			schemaTypes = MfP.z(reportURN);

			// Data columns come from Report_EntryType, rooted at /Report_Data/Report_Entry, and
			// prompt pseudo-columns from Report_ParametersType; both are looked up under the
			// report URN.
			Mfr entryType = (Mfr)(object)schemaTypes.e(reportURN + ":Report_EntryType");
			addElementColumns(entryType, new JEM(), new JEM("/Report_Data/Report_Entry"));

			Mfr parametersType = (Mfr)(object)schemaTypes.e(reportURN + ":Report_ParametersType");
			addPromptColumns(parametersType);

			//	make the column names unique, ignoring case.
			JSY<string, string> usedNames = new JSY<string, string>();
			JhG<JID> enumerator = reportColumns.p();
			try
			{
				while (enumerator.MoveNext())
				{
					JID column = enumerator.Current;
					string lowerName = column.aN("ColumnName").ToLower();
					// A clash takes the first free numeric suffix from 2 upward. Amount, amount
					// and amount_2, in that order, become Amount, amount_2 and amount_2_2, because
					// each renamed name is registered too.
					if (usedNames.ContainsKey(lowerName))
					{
						int suffix = 2;
						while (usedNames.ContainsKey(lowerName + "_" + suffix))
						{
							suffix++;
						}
						column.YD("ColumnName", column.aN("ColumnName") + "_" + suffix);
					}
					lowerName = column.aN("ColumnName").ToLower();
					usedNames.A(lowerName, lowerName);

					tx.wz(column, connection.Nx(), false);
					// Table, schema and catalog come from the found table record and override
					// whatever was copied from the column.
					connection.tS("TableName", foundTable[0].j());
					connection.tS("BaseSchemaName", foundTable[0].u());
					connection.tS("BaseCatalogName", foundTable[0].F());
					connection.NZ();
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
		}

		private void addElementColumns(Mfr type, JEM namePath, JEM xpath)
		{
			int nameLength = namePath.j();
			int xpathLength = xpath.j();
			string dataType;
			JID column;

			foreach (MfC attribute in type.C)
			{
				// The dot is only added below the top level, so top-level members get bare names
				// and nested ones read Parent.Child.
				if (nameLength > 0)
				{
					namePath.NY(".");
				}
				namePath.NY(attribute.R);
				xpath.NY("/@").NY(attribute.R);

				dataType = attribute.cxi;
				// MoneyType maps to decimal. A member whose g is an Mfo keeps its q type only when
				// that Mfo's own g is also an Mfo and its m is xs; otherwise it becomes string. In
				// all remaining cases cxi stands.
				if (dataType.Equals("MoneyType"))
				{
					dataType = "decimal";
				}
				else if ((object)attribute.g is Mfo)
				{
					Mfo simpleType = (Mfo)(object)attribute.g;
					if ((object)simpleType.g is Mfo && simpleType.m.Equals("xs"))
						dataType = attribute.q;
					else
						dataType = "string";
				}

				column = j.NE();
				column.YD("ColumnName", namePath.ToString());
				column.YD("DataTypeName", dataType);
				column.YD("ReportFieldXPath", xpath.ToString());
				column.YD("ReportFieldXAggregate", "false");
				reportColumns.Add(column);

				xpath.s(xpathLength);
				namePath.s(nameLength);
			}

			foreach (MfC element in type.d)
			{
				bool isUnbounded = tx.YN(element.a, "unbounded");
				Mfr complexType = null;
				if ((object)element.g is Mfr)
				{
					complexType = (Mfr)(object)element.g;
				}
				else if (element.g == null)
				{
					// An element without a type object is resolved by namespace and local name in
					// schemaTypes.
					string typeKey = element.d + ":" + element.q;
					if (schemaTypes.ContainsKey(typeKey) && (object)schemaTypes.e(typeKey) is Mfr)
					{
						complexType = (Mfr)(object)schemaTypes.e(typeKey);
					}
				}

				// MoneyType elements are never descended into, even when their type resolves to a
				// complex type.
				bool isComplex = complexType != null && !tx.YN(element.cxi, "MoneyType");

				if (nameLength > 0)
				{
					namePath.NY(".");
				}
				namePath.NY(element.R);
				xpath.NY("/").NY(element.R);

				// With expandObjectIds on, a complex type whose name ends in ObjectIDType and
				// whose C collection gives c() == 1 is treated as an ID reference. The simple type
				// of that one attribute supplies the ID kinds.
				bool isObjectID = expandObjectIds && complexType != null && complexType.R.EndsWith("ObjectIDType") && complexType.C.c() == 1;
				Mfo idType = null;
				if (isObjectID)
				{
					MfC idAttribute = complexType.C.v(0);
					if ((object)idAttribute.g is Mfo)
					{
						idType = (Mfo)(object)idAttribute.g;
					}
					else if (idAttribute.g == null)
					{
						string idTypeKey = idAttribute.d + ":" + idAttribute.q;
						if (schemaTypes.ContainsKey(idTypeKey) && (object)schemaTypes.e(idTypeKey) is Mfo)
						{
							idType = (Mfo)(object)schemaTypes.e(idTypeKey);
						}
					}
				}

				// Cases are tried in order: ID expansion, then unbounded elements, then recursion,
				// then a plain column. For element Worker whose ID attribute is named type, kind K
				// gives the column Worker.K with an xpath ending /Worker[@type=K].
				if (idType != null && idType.A.c() > 0)
				{
					//	one column per kind of ID.
					foreach (string idKind in idType.A)
					{
						string predicate = "[@" + complexType.C.v(0).R + "=" + idKind + "]";
						column = j.NE();
						column.YD("ColumnName", namePath.ToString() + "." + idKind);
						column.YD("DataTypeName", "string");
						column.YD("ReportFieldXPath", xpath.ToString() + predicate);
						column.YD("ReportFieldXAggregate", "false");
						reportColumns.Add(column);
					}
				}
				else if (isUnbounded)
				{
					column = j.NE();
					column.YD("ColumnName", namePath.ToString());
					column.YD("DataTypeName", "string");
					column.YD("ReportFieldXPath", xpath.ToString());
					column.YD("ReportFieldXAggregate", "true");
					reportColumns.Add(column);
				}
				else if (isComplex)
				{
					addElementColumns(complexType, namePath, xpath);
				}
				else
				{
					dataType = element.cxi;
					if (dataType.Equals("MoneyType"))
					{
						dataType = "decimal";
					}
					else if ((object)element.g is Mfo || !element.L.Equals("xsd"))
					{
						dataType = "string";
					}

					column = j.NE();
					column.YD("ColumnName", namePath.ToString());
					column.YD("DataTypeName", dataType);
					column.YD("ReportFieldXPath", xpath.ToString());
					column.YD("ReportFieldXAggregate", "false");
					reportColumns.Add(column);
				}

				xpath.s(xpathLength);
				namePath.s(nameLength);
			}
		}

		/// <summary>
		/// Creates one pseudo-column per parameter element, named element_Prompt, which is optional
		/// when O is "0". Types ending in ObjectType become string columns with prompt type
		/// singleid, or multipleid when unbounded; any other type is used as both the data type and
		/// the prompt type.
		/// </summary>
		private void addPromptColumns(Mfr type)
		{
			foreach (MfC element in type.d)
			{
				bool isObject = !tx.hB(element.cxi) && element.cxi.EndsWith("ObjectType");
				bool isUnbounded = tx.YN(element.a, "unbounded");
				bool isOptional = tx.YN(element.O, "0");

				JID column = j.NE();
				column.YD("ColumnName", element.R + "_Prompt");
				column.YD("Description", "Pseudo-column used to provide values to the " + element.R + " prompt");
				column.YD("RESTPromptName", element.R);
				column.YD("RESTPromptOptional", isOptional ? "true" : "false");
				if (isObject)
				{
					column.YD("DataTypeName", "string");
					column.YD("RESTPromptType", isUnbounded ? "multipleid" : "singleid");
				}
				else
				{
					column.YD("DataTypeName", element.cxi);
					column.YD("RESTPromptType", element.cxi);
				}
				reportColumns.Add(column);
			}
		}

		public string Dh()
		{
			string returnValue = null;

			return returnValue;
		}
	}

	#endregion
}
