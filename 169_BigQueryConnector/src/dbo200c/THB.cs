using System;
using System.ComponentModel;
using System.Data;
using System.Collections.Generic;
namespace dbo200c
{
	/// <summary>
	/// Base class for BigQuery Ado/Ops actions.
	/// </summary>
	#pragma warning disable 109
	/// <include file='Ops.xml' path='class[@name="THB"]/summary'/>	
	internal class THB : fm , fu , BZ
	{
		#pragma warning restore 109

		/// <summary>
		/// The JSON parser that receives the decoded text.
		/// </summary>
		private fk jsonParser;

		/// <summary>
		/// The UTF-8 decoder for the raw response data.
		/// </summary>
		private DH textDecoder;

		/// <summary>
		/// The connection and result interface of the action.
		/// </summary>
		protected internal fIf eft;

		/// <summary>
		/// The project id of the current job.
		/// </summary>
		protected internal string efu;

		/// <summary>
		/// The id of the current job.
		/// </summary>
		protected internal string h;

		/// <summary>
		/// The location (region) of the current job.
		/// </summary>
		protected internal string efv;

		/// <summary>
		/// Whether nested objects are flattened.
		/// </summary>
		protected internal bool r;

		/// <summary>
		/// Whether arrays are unnested.
		/// </summary>
		protected internal bool W;

		/// <summary>
		/// The optional column key index used for the column names.
		/// </summary>
		protected internal string[] egb;

		/// <summary>
		/// The mapped alias names.
		/// </summary>
		protected internal string[] P;

		/// <summary>
		/// The schema tree of the result set.
		/// </summary>
		protected internal THx egc;

		/// <summary>
		/// The name of the schema field being parsed.
		/// </summary>
		protected internal string egd;

		/// <summary>
		/// The type of the schema field being parsed.
		/// </summary>
		protected internal string ege;

		/// <summary>
		/// The mode of the schema field being parsed.
		/// </summary>
		protected internal string m;

		/// <summary>
		/// The number of value positions each column occupies.
		/// </summary>
		protected internal int[] egf;

		/// <summary>
		/// The number of result values each column produces.
		/// </summary>
		protected internal int[] L;

		/// <summary>
		/// Whether each column's nested values are parsed.
		/// </summary>
		protected internal bool[] egg;

		/// <summary>
		/// The current column position in the row.
		/// </summary>
		protected internal int k;

		/// <summary>
		/// The last JSON string value.
		/// </summary>
		public string t;

		/// <summary>
		/// The audit handler for executed jobs.
		/// </summary>
		protected internal THk o;

		/// <summary>
		/// An optional error object for the action.
		/// </summary>
		protected internal Bu l = null;

		/// <summary>
		/// This is an ADO/NET table.
		/// </summary>
		protected internal bool A = false;

		/// <summary>
		/// A temporary list of VT_SCHEMA objects for ADO/NET.
		/// </summary>
		protected internal Nkw<fvP> efw = null;

		/// <summary>
		/// Whether this is an ``audit register`` statement.
		/// </summary>
		protected internal bool J = false;

		/// <summary>
		/// The HttpContentType of the server response. Used to check for errors.
		/// </summary>
		private string contentType = "json";

		/// <summary>
		/// Whether the response should be parsed.
		/// </summary>
		protected internal bool efy = true;

		/// <summary>
		/// Whether the schema data has already been obtained.
		/// </summary>
		protected internal bool q = false;

		/// <summary>
		/// Holds the mapped alias names.
		/// </summary>
		protected internal fNL<string, string> efz = new fNL<string, string>();

		/// <summary>
		/// Holds the keys for the result set
		/// </summary>
		protected internal fNL<string, string> ega = new fNL<string, string>();

		/// <summary>
		/// Data parsed out of results
		/// </summary>
		public fwx egh = new fwx();

		/// <summary>
		/// List of table references
		/// </summary>
		public fwx egi = new fwx();

		/// <summary>
		/// The page information of the last response.
		/// </summary>
		public string u = "";

		/// <summary>
		/// Buffer for the text of a nested JSON array value.
		/// </summary>
		public fJk egj = new fJk();

		/// <summary>
		/// How deep we are into a nested JSON array value. The top is value 0.
		/// </summary>
		internal int egk = 0;

		/// <summary>
		/// Whether we are parsing a nested JSON array value.
		/// </summary>
		internal bool egl = false;

		/// <summary>
		/// Whether the nested JSON array values should not be parsed. We skip
		/// the parsing of nested array values to handle some result sets out
		/// of BigQuery.
		/// </summary>
		internal bool egm = false;

		/// <summary>
		/// Whether the current value is null.
		/// </summary>
		internal bool egn = false;

		/// <summary>
		/// Whether column names are returned without alias translation.
		/// </summary>
		internal bool x = false;

		internal bool ego = false;

		/// <summary>
		/// Buffer for unescaping string values.
		/// </summary>
		protected internal fJk egp = new fJk();

		/// <summary>
		/// How deep we are into fields array.
		/// </summary>
		internal int egq = 0;

		/// <summary>
		/// Whether all of the schema for this query has been discovered.
		/// </summary>
		internal bool egr = false;

		/// <summary>
		/// Maps the lower-cased column names to their result index.
		/// </summary>
		internal fwY egs = new fwY();

		/// <summary>
		/// Whether this value is in a v array. The v array is a hash
		/// (name,value) pairs.
		/// </summary>
		internal bool egt = false;

		/// <summary>
		/// How deep we are into a value array.
		/// </summary>
		internal int egu = 0;

		/// <summary>
		/// Whether the value of the current v entry was already handled.
		/// </summary>
		internal bool O = false;

		/// <summary>
		/// Whether this value is in a v array, and is in a nested structure.
		/// The v array is a hash (name,value) pairs.
		/// </summary>
		internal bool egv = false;

		/// <summary>
		/// Builds the project, dataset and table names from a 3-part name
		/// used in a SQL statement.
		/// </summary>
		/// <param name="catalog"> the catalog/project name, or maybe null.
		/// </param>
		/// <param name="schema"> the schema/dataset name, or maybe null.
		/// </param>
		/// <param name="table"> the name of the table.
		/// </param>
		/// <param name="legacySql"> whether the legacy project:dataset.table form is used.
		/// </param>
		/// <returns>The project, dataset and table names.</returns>
		/// <exception cref="Bu"> if the table format was invalid.
		/// </exception>
		public static string[] g(string catalog, string schema, string table, bool legacySql)
		{
			string[] parts;
			string[] names = new string[3];
			names[0] = catalog;
			names[1] = schema;
			names[2] = table;
			if (legacySql)
			{
				if (names[2].Contains(":"))
				{
					parts = DZ.hM(names[2], ":");
					names[0] = parts[0];
					names[2] = parts[1];
				}
				// Check for dots in remaining table for additional information.
				if (names[2].Contains("."))
				{
					parts = DZ.hM(names[2], ".");
					names[1] = parts[0];
					names[2] = parts[1];
				}
			}
			else if (names[2].Contains("."))
			{
				parts = DZ.hM(names[2], ".");
				if (parts.Length == 2)
				{
					names[1] = parts[0];
					names[2] = parts[1];
				}
				else if (parts.Length == 3)
				{
					names[0] = parts[0];
					names[1] = parts[1];
					names[2] = parts[2];
				}
				else
				{
					throw new Bu("BigQuery", "Invalid table name " + names[2] + ".");
				}
			}

			return names;
		}

		/// <summary>
		/// Checks to see if an OAuthAccessToken is required (and missing).
		/// </summary>
		/// <exception cref="Bu"> If an OAuthAccessToken is required.
		/// </exception>
		protected internal void y()
		{
			bool a = !DZ.Kn(eft.Kj("OAuthAccessToken"));
			if (!a)
			{
				throw THS.c("GoogleBigQueryCore", "Cannot execute this action without an OAuthAccessToken");
			}
		}

		/// <summary>
		/// Checks to make sure a global projectId is specified.
		/// </summary>
		/// <exception cref="Bu"> if a global projectId is required.
		/// </exception>
		protected internal void S()
		{
			bool a = !DZ.Kn(eft.Kj("ProjectId"));
			if (!a)
			{
				throw THS.c("GoogleBigQueryCore", "ProjectId must either be set in the connection or specified as the catalog of the table.");
			}
		}

		/// <summary>
		/// Checks to make sure a global datasetId is specified.
		/// </summary>
		/// <exception cref="Bu"> if a global datasetId is required.
		/// </exception>
		protected internal void c()
		{
			bool a = !DZ.Kn(eft.Kj("DatasetId"));
			if (!a)
			{
				throw THS.c("GoogleBigQueryCore", "DatasetId must either be set in the connection or specified as the schema of the table.");
			}
		}

		/// <summary>
		/// Parses additional properties needed to parse the result set
		/// properly.
		/// </summary>
		protected internal void F()
		{
			this.x = DZ.th(eft.Kj(""), false);
			int keyCount = eft.KU("KeyColumns");
			for (int i = 0; i < keyCount; i++)
			{
				string keyColumn = eft.le("KeyColumns", i);
				if (!DZ.Kn(keyColumn))
				{
					ega.L(keyColumn, keyColumn);
				}
			}
			P = new string[eft.KU("MappedAliases")];
			for (int i = 0; i < P.Length; i++)
			{
				P[i] = eft.le("MappedAliases", i);
			}
			for (int i = 0; i < eft.KU("TypeOverrideAlias"); i++)
			{
				efz.L(eft.le("TypeOverrideAlias", i), eft.le("TypeOverrideType", i));
			}
		}

		/// <summary>
		/// Takes a column name from the result set and transforms mapped
		/// alias names back into the names used in the query.
		/// </summary>
		/// <param name="columnName"> column name that was sent in the response object.
		/// </param>
		/// <returns> the column name used in the query.
		/// </returns>
		protected internal string F(string columnName)
		{
			string prefix, index;
			if (this.x)
			{
				return columnName;
			}
			if (columnName.EndsWith("_evdefen_PartitionTime"))
			{
				// return back the name used to get back the value
				prefix = fJr.k(columnName, 0, columnName.LastIndexOf("_evdefen_PartitionTime"));
				return prefix + "_PARTITIONTIME";
			}
			if (columnName.EndsWith("_evdefen_PartitionDate"))
			{
				// return back the name used to get back the value
				prefix = fJr.k(columnName, 0, columnName.LastIndexOf("_evdefen_PartitionDate"));
				return prefix + "_PARTITIONDATE";
			}
			if (columnName.StartsWith("_evdefen_"))
			{
				index = fJr.k(columnName, 7);
				try
				{
					return P[DZ.z(index, -1)];
				}
				catch (Bu error)
				{
					l = error;
					return null;
				}
			}
			if (columnName.Contains("._evdefen_"))
			{
				int position = columnName.IndexOf("._evdefen_");
				prefix = fJr.k(columnName, 0, position);
				index = fJr.k(columnName, position + 8);
				try
				{
					return prefix + "." + P[DZ.z(index, -1)];
				}
				catch (Bu error)
				{
					l = error;
					return null;
				}
			}
			return columnName;
		}

		/// <summary>
		/// The result order of the column used is the result order used to determine how to
		/// index a row - the column orders in the schema do not need to match the result order.
		/// </summary>
		/// <param name="schemaIndexes"> order of the columns from the result's schema.
		/// </param>
		protected internal void d(int[] schemaIndexes)
		{
			foreach (int index in schemaIndexes)
			{
				n(eft.le("SchemaColumnName", index), eft.le("SchemaType", index), eft.le("SchemaMode", index));
			}
			this.q = true;
		}

		/// <summary>
		/// Matches column names in SELECT * response to bind to JSON value. For the
		/// case when we do not project a column in the resultset but rather select
		/// all, we use the metadata to correctly map column names to value result
		/// index.
		/// </summary>
		protected internal void g()
		{
			bool hasColumns = false;
			for (THx node = egc.z(); node != null; node = node.Yv())
			{
				if (l != null)
				{
					break;
				}
				if (node.F() != null)
				{
					hasColumns = true;
					n(node.F(), node.I(), node.c());
				}
			}
			if (!hasColumns)
			{
				// The response may contain no columns (for example SELECT 1);
				// a placeholder column takes the values in this case.
				n("no_columns_dummy", "STRING", "NULLABLE");
			}

			this.q = true;
		}

		/// <summary>
		/// Maps from the internal data type to the public reference documented data type.
		/// </summary>
		/// <param name="type">Original type string.</param>
		/// <param name="mode">Column's mode.</param>
		/// <returns>The documented data type.</returns>
		public static string I(string type, string mode)
		{
			string result = DZ.tE(type, "STRING");
			if (result.Equals("INTEGER"))
			{
				result = "INT64";
			}
			else if (result.Equals("FLOAT") || result.Equals("DOUBLE"))
			{
				result = "FLOAT64";
			}
			else if (result.Equals("BOOLEAN"))
			{
				result = "BOOL";
			}
			if (DZ.tn(mode, "REPEATED"))
			{
				result = "ARRAY<" + result + ">";
			}

			return result;
		}


		/// <summary>
		/// Maps the data from the VT_SCHEMA to mimic the reference documentation.
		/// https://developers.google.com/bigquery/docs/reference/jobs/results
		/// https://developers.google.com/bigquery/docs/data-types
		/// </summary>
		/// <param name="column"> The data object to presume the data type info on.
		/// </param>
		/// <param name="type"> The type from the Google BigQuery response.
		/// </param>
		/// <param name="mode"> The mode from the Google BigQuery response.
		/// </param>
		public static void p(fvP column, string type, string mode)
		{
			type = type.ToLower();
			if (fJr.x(mode, "repeated"))
			{
				column.OY("DataTypeName", "string");
			}
			else if (type.Equals("string"))
			{
				column.OY("DataTypeName", "string");
			}
			else if (type.Equals("integer") || type.Equals("int64"))
			{
				column.OY("DataTypeName", "long");
			}
			else if (type.Equals("float") || type.Equals("float64"))
			{
				column.OY("DataTypeName", "double");
			}
			else if (type.Equals("boolean") || type.Equals("bool"))
			{
				column.OY("DataTypeName", "boolean");
			}
			else if (type.Equals("timestamp"))
			{
				column.OY("DataTypeName", "datetime");
				column.OY("other:timestamp", "True");
			}
			else if (type.Equals("date"))
			{
				column.OY("DataTypeName", "date");
			}
			else if (type.Equals("time"))
			{
				column.OY("DataTypeName", "time");
			}
			else if (type.Equals("datetime"))
			{
				column.OY("DataTypeName", "datetime");
			}
			else if (type.Equals("numeric"))
			{
				column.OY("DataTypeName", "decimal");
				column.OY("Precision", "38");
				column.OY("Scale", "9");
			}
			else if (type.Equals("bignumeric"))
			{
				column.OY("DataTypeName", "decimal");
				column.OY("Precision", "76");
				column.OY("Scale", "38");
			}
			else if (type.Equals("bytes"))
			{
				column.OY("DataTypeName", "binary-base64");
			}
			else if (type.Equals("geography"))
			{
				// the API does not allow you to see this as geography
				column.OY("DataTypeName", "string");
			}
			else if (type.Equals("struct") || type.Equals("array"))
			{
				column.OY("DataTypeName", "string");
			}
			else
			{
				object[] arguments = new object[1];
				arguments[0] = type;
				throw THS.c("GoogleBigQueryAdoOps.SysTableColumns", "Invalid data type '{0}' found in Google BigQuery response.", arguments);
			}
		}

		/// <summary>
		/// Adds a column to the schema and records its result index, using the
		/// schema column name, type, and mode.
		/// </summary>
		protected internal void n(string columnName, string dataType, string mode)
		{
			int index = egs.H();
			if (efy)
			{
				fvP column = A ? eft.iU() : eft.iO();
				string responseName = egb == null ? columnName : egb[index];
				try
				{
					column.OY("ColumnName", F(responseName));
					column.OY("TableName", eft.Kj("Table"));
					column.OY("IsKey", ega.ContainsKey(columnName) ? "true" : "false");
					column.OY("other:mode", mode);
					column.OY("other:dataType", dataType);

					if (efz.ContainsKey(columnName))
					{
						string overrideType = efz.E(columnName);
						int separator = overrideType.IndexOf(':');
						string typeName = separator == -1 ? overrideType : fJr.k(overrideType, 0, separator);
						if (!DZ.Kn(typeName))
						{
							column.OY("DataTypeName", typeName);
							if (DZ.tn(typeName, "decimal") || DZ.tn(typeName, "numeric"))
							{
								if (DZ.tn(dataType, "bignumeric"))
								{
									column.OY("Precision", "76");
									column.OY("Scale", "38");
								}
								else
								{
									column.OY("Precision", "38");
									column.OY("Scale", "9");
								}
							}
						}
					}
					else
					{
						p(column, dataType, mode);
					}
					column.OY("Required", fJr.x(mode, "Required") ? "true" : "false");
					column.OY("IsReadOnly", "false");
					column.OY("Description", "This is a generated column, no description is available.");
					column.OY("@isschema", "true");

					if (A)
					{
						if (efw == null)
						{
							efw = new Nkw<fvP>();
						}

						efw.Add(column);
					}
					else
					{
						eft.ij();
					}
				}
				catch (Exception error)
				{
					l = new Bu("BigQueryOpsBigQueryCore", DZ.dO(error));
				}
			}
			string name = egb == null ? columnName : egb[index];
			egs.v(F(name).ToLower(), index);
		}

		/// <summary>
		/// This is executed when the query did not complete within the provided
		/// (or default) timeout value.
		/// </summary>
		private void ReportQueryTimeout()
		{
			eft.iO().iB(false);

			try
			{
				eft.lQ("@iserror", "true");
				eft.lQ("Region", efv);
				eft.lQ("JobId", h);
				eft.ij();
			}
			catch (Bu)
			{
				// do nothing.
			}

			this.q = true;
			l = THS.c("GoogleBigQueryCore", "Query did not complete synchronously because it took too long to execute, please set Destination Table and rerun the query.");
		}

		/// <summary>
		/// Calls back with the decoded text delta and passes it to the JSON parser.
		/// </summary>
		/// <param name="text"> char-array of the decoded text.
		/// </param>
		/// <param name="offset"> starting position in the array.
		/// </param>
		/// <param name="length"> number of chars to use.
		/// </param>
		public void f(char[] text, int offset, int length)
		{
			jsonParser.r(text, offset, length);
			jsonParser.N();
		}

		/// <summary>
		/// Decoded text delta callback, not used.
		/// </summary>
		public void X(int eventType, string parameter)
		{
		}

		/// <summary>
		/// Start-tag event callback, not used.
		/// </summary>
		public void j(string tag, int value, string encoding)
		{
		}

		/// <summary>
		/// Decoded text end callback, not used.
		/// </summary>
		public void K(int eventType)
		{
		}

		/// <summary>
		/// End tag callback, not used.
		/// </summary>
		public void i(int eventType, string encoding)
		{
		}

		/// <summary>
		/// An error callback. Keeps the first error.
		/// </summary>
		/// <param name="code">An integer Code value.</param>
		/// <param name="description">A string description of the error.</param>
		public void K(int code, string description)
		{
			if (code != 0 && l == null)
			{
				l = new Bu(string.Concat(code), description);
			}
		}

		/// <summary>
		/// HTTP header callback, records the content type of the response.
		/// </summary>
		/// <param name="name">Header name.</param>
		/// <param name="value">Header value.</param>
		public void s(string name, string value)
		{
			if (DZ.tn(name, "Content-type"))
			{
				if (value.Contains("json"))
				{
					// Any JSON content type is treated as json.
					efx_set("json");
				}
				else
				{
					efx_set(value);
				}
			}
		}

		private void efx_set(string value)
		{
			contentType = value;
		}

		/// <summary>
		/// Processing instruction callback, not used.
		/// </summary>
		public void R(int eventType, string name, string data)
		{
		}

		/// <summary>
		/// EVDEFEN section callback, not used.
		/// </summary>
		public void Y(string text, bool[] flags)
		{
		}

		/// <summary>
		/// Binary data callback, not used.
		/// </summary>
		public void B(byte[] data, string encoding, string mimeType, string fileName, bool[] flags)
		{
		}

		/// <summary>
		/// End EVDEFEN section callback, not used.
		/// </summary>
		public void i(string text)
		{
		}

		/// <summary>
		/// Document type callback, not used.
		/// </summary>
		public void D(string name, string version, string identifier, string url, string extra, bool flag)
		{
		}

		/// <summary>
		/// Line type callback, not used.
		/// </summary>
		public void s(int lineType)
		{
		}

		/// <summary>
		/// Parse event callback, not used.
		/// </summary>
		public void M(string eventName, int offset, string data)
		{
		}

		/// <summary>
		/// HTTP/HTTPS data event. Data events are decoded as JSON text.
		/// </summary>
		/// <param name="eventType"> the event type.
		/// </param>
		/// <param name="data"> the received data.
		/// </param>
		/// <param name="offset"> the position in the data to decode.
		/// </param>
		/// <param name="length"> how many bytes to decode.
		/// </param>
		public void B(int eventType, byte[] data, int offset, int length)
		{
			if (eventType != 1 || l != null)
			{
				return;
			}
			// The service answers with JSON; anything else is an error.
			if (!contentType.Equals("json"))
			{
				object[] arguments = new object[1];
				arguments[0] = contentType;
				l = kk.v("500", "Invalid JSON markup. Expected json, but instead found [{0}].", arguments);
			}
			else
			{
				try
				{
					textDecoder.n(data, offset, length);
				}
				catch (Bu error)
				{
					l = error;
				}
				catch (Exception error)
				{
					l = new Bu("", "Error decoding text: " + DZ.dO(error), error);
				}
			}
		}

		/// <summary>
		/// End of stream callback
		/// </summary>
		public void n()
		{
			try
			{
				textDecoder.a();
			}
			catch (Bu)
			{
				throw;
			}
			catch (Exception error)
			{
				throw new Bu("", "Error decoding text: " + DZ.dO(error), error);
			}
			if (!this.q)
			{
				this.g();
				if (efw != null)
				{
					using (fwL<fvP> columns = efw.d())
					{
						while (columns.MoveNext())
						{
							eft.iO().iA(columns.Current);
							eft.ij();
						}
					}
				}
			}
		}

		/// <summary>
		/// Initializes the base class.
		/// </summary>
		/// <param name="callbacks"> The callback object for the JSON parser.
		/// </param>
		/// <param name="audit"> Whether executed jobs are registered for audit purposes.
		/// </param>
		/// <param name="useColumnKeyIndex"> Whether the column key index is used for the column names.
		/// </param>
		public void w(object callbacks, bool audit, bool useColumnKeyIndex)
		{
			this.o = (THk)eft.Ks("bigqueryaudit");
			this.J = audit;
			r = DZ.th(eft.Kj("FlattenObjects"), true);
			W = DZ.th(eft.Kj("UnnestArrays"), false);
			if (useColumnKeyIndex)
			{
				string keyIndex = eft.Kj("ColumnKeyIndex");
				egb = DZ.hM(keyIndex, ",");
			}
			jsonParser = new fk((fu)callbacks);
			jsonParser.f(false);
			jsonParser.J("CacheContent=false");
			jsonParser.J("FireEventsOnBrackets=true");
			textDecoder = new DH("utf-8", this);
			egc = THx.v();
			egc.g(W);
		}

		/// <summary>
		/// Trims start and end quotes from a given value; "null" becomes null.
		/// </summary>
		/// <param name="value"> A string value.
		/// </param>
		/// <returns>The unquoted value, or null.</returns>
		public string H(string value)
		{
			if (value.Equals("null"))
			{
				return null;
			}
			if (value[0] == '"' && value[value.Length - 1] == '"')
			{
				return fJr.k(value, 1, value.Length - 1);
			}
			return value;
		}

		/// <summary>
		/// Callback for JSON string value.
		/// </summary>
		/// <param name="value"> The token as a string.
		/// </param>
		public void e(string value)
		{
			if (egl)
			{
				//we don't want nested arrays so let's skip them
				if (!egm)
				{
					egj.ii(value);
				}
			}
			else
			{
				t = this.H(value);
				egn = t == null;
			}
		}

		/// <summary>
		/// Callback for JSON token.
		/// </summary>
		/// <param name="token"> The token.
		/// </param>
		public void f(string token)
		{
			if (l != null)
			{
				return;
			}
			if (token.Equals("{"))
			{
				egr = false;
			}
			if (egl)
			{
				if (token.Equals("["))
				{
					egk++;
				}
				if (!egm)
				{
					if (token.Equals("[") || token.Equals("{"))
					{
						egj.ii(token);
					}
					else
					{
						egj.ii("\"" + token + "\": ");
					}
				}
			}
			else if (token.Equals("fields"))
			{
				egq++;
				if (egd != null)
				{
					egc = egc.p(egd, ege, this.m);
					egd = null;
					ege = null;
					this.m = null;
				}
			}
			else if (token.Equals("rows"))
			{
				if (!this.q)
				{
					this.g();
				}
				egc.p();
				egf = egc.d();
				L = egc.H();
				egg = egc.n();
				this.k = 0;
				try
				{
					if (A && efw != null)
					{
						using (fwL<fvP> columns = efw.d())
						{
							while (columns.MoveNext())
							{
								eft.iO().iA(columns.Current);
								eft.ij();
							}
						}
					}
					eft.iO().iB(true);
					eft.iO().iD(egs);
				}
				catch (Bu error)
				{
					l = error;
				}
			}
			else if (token.Equals("f"))
			{
				egu++;
				this.k++;
			}
			else if (token.Equals("v"))
			{
				O = false;
				egt = true;
			}
			else if (egt && token.Equals("["))
			{
				//This is a known limitation. This lets us handle result sets that just
				//are too big to be allowed through BigQuery (usually arrays of pixels).
				//This does not impact the METADATA section of the result set, only
				//the data section of it and only when it is an array.
				egl = true;
				egm = !egg[this.k];
				if (egm)
				{
					//The skipped array gets null values for each of its result positions.
					int skipped = L[this.k];
					this.k += egf[this.k];
					for (int i = 0; i < skipped; i++)
					{
						egh.Add(null); //skip over the array
					}
				}
				else
				{
					this.k++;
				}
				egk++;
			}
			else
			{
				egt = false;
			}
			t = null;
			egn = false;
		}

		/// <summary>
		/// Callback for JSON end token.
		/// </summary>
		/// <param name="token"> The JSON token as a string.
		/// </param>
		public void Q(string token)
		{
			if (l != null)
			{
				return;
			}
			if (token.Equals("fields"))
			{
				egq--;
			}
			if (egl)
			{
				if (token.Equals("]"))
				{
					egk--;
				}
				if (egk == 0)
				{
					egl = false;
					egv = true;
				}
				else if ((token.Equals("]") || token.Equals("}")) && !egm)
				{
					egj.ii(token);
				}
			}
			else if (egq > 0)
			{
				if (token.Equals("name"))
				{
					egd = t;
				}
				else if (token.Equals("type"))
				{
					ege = t;
				}
				else if (token.Equals("mode"))
				{
					this.m = t;
				}
				else if (token.Equals("}"))
				{
					if (!egr)
					{
						if (egd != null)
						{
							egc = egc.p(egd, ege, this.m);
							egd = null;
							ege = null;
							this.m = null;
						}
						egr = true;
					}
					egc = egc.q();
				}
			}
			else if (token.Equals(""))
			{
				return;
			}
			else if (token.Equals("v"))
			{
				if (egv)
				{
					//  These values came from a nested JSON data structure.
					//  Take our parsed data and return it as a single
					//  data value.
					if (!egm)
					{
						if (egj.r() > 0)
						{
							int position = egj.u("}{");
							while (position > 0)
							{
								egj.d(position, position + 1, "},");
								position = egj.u("}{");
							}
							egh.Add("[ " + egj.ToString() + " ]");
						}
						else
						{
							egh.Add(null);
						}
						egj.J(0);
					}
					egm = false;
					egv = false;
				}
				else if (!O)
				{
					if (egn)
					{
						int count = L[this.k];
						this.k += egf[this.k];
						for (int i = 0; i < count; i++)
						{
							egh.Add(null);
						}
					}
					else
					{
						string value;
						if (!t.Contains("\\"))
						{
							value = t;
						}
						else
						{
							egp.J(0);
							DZ.iY(t, false, egp);
							value = egp.ToString();
						}
						this.k++;
						egh.Add(value);
					}
				}
				O = true;
			}
			else if (token.Equals("f"))
			{
				egu--;
				if (egu == 0)
				{
					try
					{
						eft.iO().iG(egh);
						eft.ij();
					}
					catch (Bu error)
					{
						l = error;
					}
					egh = new fwx();
					this.k = 0;
				}
			}
			else if (token.Equals("pageToken"))
			{
				if (A)
				{
					this.ReportQueryTimeout();
				}
				else
				{
					this.u = DZ.tE(h, "") + "|" + t + "|" + DZ.tE(efv, "");
					try
					{
						cB pageProvider = (cB)eft.Ks("PAGEPROVIDER");
						pageProvider.lQ(u);
					}
					catch (Bu)
					{
					}
				}
			}
			else if (token.Equals("jobId"))
			{
				h = t;
			}
			else if (token.Equals("projectId"))
			{
				efu = t;
			}
			else if (token.Equals("location"))
			{
				efv = t;
				if (this.J && !DZ.Kn(h) && !DZ.Kn(efu) && !DZ.Kn(efv))
				{
					try
					{
						this.o.c(efu, h, efv);
					}
					catch (Exception error)
					{
						l = new Bu("BigQuery", DZ.dO(error), error);
					}
				}
			}
			else if (token.Equals("jobComplete") && t.Equals("false"))
			{
				this.ReportQueryTimeout();
			}
		}

		/// <summary>
		/// Handles JSON comments, not used.
		/// </summary>
		/// <param name="comment">The comment data.</param>
		public void N(string comment)
		{
		}

		/// <summary>
		/// Callback for JSON decoder errors, not used.
		/// </summary>
		/// <param name="error"> The error data.
		/// </param>
		public void V(string error)
		{
		}

		/// <summary>
		/// WHITESPACE callback for the decoder, not used.
		/// </summary>
		public void K()
		{
		}

		/// <summary>
		/// PARTIAL_JSON callback for the decoder, not used.
		/// </summary>
		public void X()
		{
		}
	}
}
