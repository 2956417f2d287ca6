using System;
using dyo150a;
using dyo150f;
using dyo150w;
using dyo119X;

namespace dyo150f
{
	/// <summary>
	/// Base class for data services responses.
	/// </summary>
	internal class ResponseBase : SKM, SKw
	{
		/// <summary>
		/// Define simple internal helper class.
		/// </summary>
		protected internal sealed class ColumnInfo
		{
			/// <summary>
			/// Constructor
			/// </summary>
			public ColumnInfo(string name, string dataType)
			{
				this.Name = name;
				this.DataType = dataType;
			}
			/// <summary>
			/// Holds english name of column
			/// </summary>
			public string Name;
			
			/// <summary>
			/// Holds data type of column
			/// </summary>
			public string DataType;
		}
		

		/// <summary>
		/// Reader timestamp format string.
		/// </summary>
		public static string TimestampFormat = "yyyy-MM-ddTHH:mm:ss";

		/// <summary>String manifest constant.</summary>
		public static string EdmString = "Edm.String";

		/// <summary>Date/Time manifest constant.</summary>
		public static string EdmDateTime = "Edm.DateTime";

		/// <summary>Integer manifest constant.</summary>
		public static string EdmInt32 = "Edm.Int32";

		/// <summary>Boolean manifest constant.</summary>
		public static string EdmBoolean = "Edm.Boolean";

		/// <summary>Double manifest constant.</summary>
		public static string EdmDouble = "Edm.Double";

		/// <summary>Decimal manifest constant.</summary>
		public static string EdmDecimal = "Edm.Decimal";

		/// <summary>
		/// Convenience constant to represent a single-level indent.
		/// </summary>
		private static string indent = "  ";

		/// <summary>
		/// Convenience constant to represent a two-level indent.
		/// </summary>
		private static string indent2 = indent + indent;

		/// <summary>
		/// Convenience constant to represent a three-level indent.
		/// </summary>
		private static string indent3 = indent2 + indent;

		/// <summary>
		/// Convenience constant to represent a four-level indent.
		/// </summary>
		private static string indent4 = indent3 + indent;

		/// <summary>
		/// Convenience constant to represent a five-level indent.
		/// </summary>
		private static string indent5 = indent4 + indent;

		/// <summary>
		/// Write the output header, reporting any failure as an error response.
		/// </summary>
		/// <param name="nativeRequest">The original request.</param>
		/// <param name="definition">The definition of the data set being output.</param>
		private void StartOutput(SiM nativeRequest, SPr definition)
		{
			// Mark the header as written.
			headerWritten = true;
			
			try
			{
				WriteHeader(nativeRequest, definition);
			}
			catch (Srj e)
			{
				Ja(nativeRequest, e);
			}
		}

		/// <summary>
		/// Hanndle key creation for row.
		/// </summary>
		protected internal void BuildKey(SPr record) 
		{
			keyText.S(0);
			keyText.Nt("(");

			if ((this.keyColumn != null) && !Stg.l(record.R(this.keyColumn)))
			{
				this.rowKey = Stg.w(record.R(this.keyColumn));
			}
			else
			{
				this.rowKey = entryCount.ToString();
			}

			
			string dataType = (this.keyColumn != null) ? this.GetColumnType(this.keyColumn.ToLower()) : "";
			if (dataType.ToLower().Equals("string"))
			{
				keyText.Nt("'" + Stg.w(rowKey) + "'");
			}
			else
			{
				keyText.Nt(rowKey);
			}
			keyText.Nt(")");
		}

		/// <summary>
		/// Create end tags for the ATOM entry and write remaining output to response stream.
		/// </summary>
		/// <param name="nativeRequest">The original request</param>
		public void qd(SiM nativeRequest)
		{
			// Write the header if no entry has done so yet
			if (!(headerWritten || formatAsEntry))
			{
				StartOutput(nativeRequest, null);
			}

			WriteFooter(nativeRequest);
		}

		/// <summary>
		/// Output an appropriate error message for the current output format..
		/// </summary>
		/// <param name="nativeRequest">The original request.</param>
		/// <param name="re">The exception that caused the error.</param>
		public void Ja(SiM nativeRequest, Srj re)
		{
			SiK ep = SML.H();
			if (ep != null) 
			{
				try 
				{
					// Only set HTTP response status to 400 if it hasn't been explicitly set
					if (ep.a().q() < 400)
					{
						if(this.errorOccurred)
						{
							ep.a().r(500);
						}
						else
						{
							ep.a().r(400);
						}
					}
				}
				catch (Exception)
				{
				}
			}
			WriteError(nativeRequest, re);
		}


		/// <summary>
		/// Initialize an ATOM entry handler.
		/// </summary>
		/// <param name="nativeRequest">The original request</param>
		public virtual void qU(SiM nativeRequest)
		{
			if (Stg.S("FormatAsEntry", nativeRequest.B))
			{
				// Force formatting for key based query.
				formatAsEntry = true;
			}

			// Retrieve the table's schema definition
			if (tableDefinition == null)
			{
				tableDefinition = nativeRequest.o();
			}
			
			requestSource = tableDefinition.R("");

			if (nativeRequest.B.U.x() > 0)
			{
				Srg pC = (Srg) nativeRequest.B.U.v();
				if (pC != null)
				{
					operation = pC.u();
				}
			} 
			else
			{
				string opName = tableDefinition.Jr("_opname", false);
				if (opName != null)
				{
					operation = (Sig) nativeRequest.B.K.o(opName);
				}
			}

			if (tableDefinition != null && (tableDefinition.R("odata:title") != null))
			{
				// Retrieve any attributes specified in the table definition
				this.tableName = tableDefinition.R("odata:title");
				baseUri = tableDefinition.R("odata:link");

				if (baseUri == null) 
				{
					baseUri = "";
				}

				int idx = baseUri.IndexOf(".rsc");
				if (idx > -1)
				{
					baseUri = baseUri.Substring(0, idx+4) + "/";	
				}
			}

			if (formatAsEntry && entryAttributes != null) 
			{
				// Default header values
				entryAttributes.Nt(" xmlns:d=\"http://schemas.microsoft.com/ado/2007/08/dataservices\"");
				entryAttributes.Nt(" xmlns:m=\"").Nt("http://www.w3.org/2005/Atom").Nt("\"");
				entryAttributes.Nt(" xmlns:m2=\"").Nt("http://schemas.microsoft.com/ado/2007/08/dataservices/metadata").Nt("\"");
				entryAttributes.Nt(" xmlns:info=\"").Nt("http://www.melmetro.example/ns?RsbOps/v2/").Nt("\"");
				entryAttributes.Nt(" xml:base=\"").Nt(baseUri).Nt("\"");
			}

			// Retrieve any columns specified in the table definition
			string filter = tableDefinition.Jr("odata:select", true);
			if (!Stg.l(filter)) 
			{
				string[] columnList = Scj.Qi(filter, true);
				for (int ofs = 0; ofs < columnList.Length; ofs++)
				{
					// Save the specified data names in case client refers to specific column via "Id"
					this.selectedColumns.u(columnList[ofs].ToLower(), columnList[ofs]);
				}
			}

			if (operation != null) 
			{
				int i;

				// Build a map between SQL name and external data name
				for (i = 0; i < operation.d.w(); i++) 
				{
					StD field = (StD) operation.d.n(i);

					string columnName = field.C;
					if (Scj.Qk(columnName)) 
					{
						// No SQL column name, use external name instead
						columnName = field.v;
					}

					string dataType = field.d;

					this.columns.u(columnName.ToLower(), new ColumnInfo(columnName, dataType));
				}
			}

			// Standard OData format is "Table(key,key)"
			this.keyColumn = tableDefinition.R("odata:key");
			if (this.keyColumn != null && (this.keyColumn.IndexOf(':') > -1))
			{
				// Strip off a vendor prefix.
				// Ex: convert oracle:id to id
				this.keyColumn = this.keyColumn.Substring(this.keyColumn.IndexOf(':') + 1);
			}

			this.container = tableDefinition.R("odata:container");
		}
		
		/// <summary>
		/// Add a row of data to the response.
		/// </summary>
		/// <param name="nativeRequest">The original request.</param>
		/// <param name="definition">The definition of the data set being output.</param>
		public void Jh(SiM nativeRequest, SPr definition)
		{
			// Write the header if no entry has done so yet
			if (!(headerWritten || formatAsEntry))
			{
				StartOutput(nativeRequest, definition);
			}

			WriteEntry(nativeRequest, definition);
		}
		
		/// <summary>
		/// Retrieve the Data Type for the specified column name.
		/// </summary>
		protected internal string GetDataType(string columnName)
		{
			string dataType = this.GetColumnType(columnName);
			
			if (dataType == null || dataType.ToLower().Equals("string"))
			{
				return EdmString;
			}
			else if (dataType.ToLower().Equals("datetime") || dataType.ToLower().Equals("date"))
			{
				return EdmDateTime;
			}
			else if (dataType.ToLower().Equals("int") || dataType.ToLower().Equals("integer"))
			{
				return EdmInt32;
			}
			else if (dataType.ToLower().Equals("bool") || dataType.ToLower().Equals("boolean"))
			{
				return EdmBoolean;
			}
			else if (dataType.ToLower().Equals("double"))
			{
				return EdmDouble;
			}
			else if (dataType.ToLower().Equals("decimal"))
			{
				return EdmDecimal;
			}
			else
			{
				// Can't format (for some reason) so return none.
				return "";
			}
		}

		/// <summary>Transmit pending output to the response stream.</summary>
		protected internal void WriteOutput(SiM nativeRequest)
		{
			try 
			{
				byte[] buffer = null;
				Srb os = OutputStream;

				// Encode pending response
				buffer = SFF.w(this.output.ToString());


				if ((os != null) || (nativeRequest.bof != null)) 
				{
					if (os == null) 
					{
						os = nativeRequest.bof;
					}
				}

				if (os != null) 
				{
					// Write response to page output stream
					os.qW(buffer);			
					os.qh();
				}

				this.output.S(0);	// Reset contents after each flush
			}
			catch (Exception e) 
			{
				throw new Srj("rsb:ds_response", "Unable to write an ATOM feed to the response stream." +
					"The write failed because of the following error." + SFD.o(e));
			}

		}

		/// <summary>
		/// Record the URI to the newly created record returned from a POST operation.
		/// </summary>
		protected internal void SetLocation(SiM nativeRequest, string entryID)
		{
			if (((this.requestSource != null) && (Sun.R(this.requestSource, "post"))) && ( (nativeRequest.j("") != null)))
			{
				SPZ vnResponse = nativeRequest.j("");

				vnResponse.JZ("Location", this.baseUri + this.tableName + entryID);
				vnResponse.JZ("statuscode", "201");
			}
		}

		/// <summary>
		/// Output an appropriate error message for the current output format..
		/// </summary>
		/// <param name="nativeRequest">The original request.</param>
		/// <param name="re">The exception that caused the error.</param>
		protected internal virtual void WriteError(SiM nativeRequest, Srj re)
		{
			try
			{
				SPZ vnResponse = nativeRequest.j("");
				vnResponse.JZ("Content-Type", "application/xml;charset=utf-8");

				this.output.Nt("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n");
				this.output.Nt("<error xmlns=\"http://schemas.microsoft.com/ado/2007/08/dataservices/metadata\">\r\n");
				this.output.Nt("<code>" + Stg.w(re.P()) + "</code>\r\n");
				this.output.Nt("<message>" + Stg.w(re.S()) + "</message>\r\n");
				this.output.Nt("</error>");
				this.WriteOutput(nativeRequest);
				formatAsEntry = true;
			}
			catch (Exception)
			{
				// This will fail if response was already committed. Eat it for now
			}
		}

		/// <summary>
		/// Create initial output tags for the ATOM entry and feed.
		/// </summary>
		/// <param name="nativeRequest">The original request</param>
		protected internal virtual void WriteHeader(SiM nativeRequest, SPr definition)
		{
		
			// Output header
			this.output.Nt("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n");
			this.output.Nt("<feed xmlns=\"http://www.w3.org/2005/Atom\" ");
			this.output.Nt("xml:base=\"" + baseUri + "\" ");
			this.output.Nt("xmlns:m=\"http://schemas.microsoft.com/ado/2007/08/dataservices/metadata\" ");
			this.output.Nt("xmlns:info=\"http://www.melmetro.example/ns?RsbOps/v2/\" ");
			this.output.Nt("xmlns:d=\"http://schemas.microsoft.com/ado/2007/08/dataservices\"");
			this.output.Nt(">\r\n");
			this.output.Nt(indent + "<title type=\"text\">");
			this.output.Nt(this.tableName);
			this.output.Nt("</title>\r\n");
			this.output.Nt(indent + "<id>" + baseUri + this.tableName + "/</id>\r\n");
			this.output.Nt(indent + "<updated>");

			if (tableDefinition.Jr("atom:updated", true) == null) 
			{
				this.output.Nt(Stg.D());
			}
			else
			{
				this.output.Nt(tableDefinition.Jr("atom:updated", true));
			}
		
			this.output.Nt("</updated>\r\n");

			if (operation != null) 
			{
				this.output.Nt(operation.K());
			}

			this.output.Nt(indent + "<link rel=\"self\" title=\"" + this.tableName + "\" href=\"" + this.tableName + "\" />\r\n");

			string totalRecords = tableDefinition.Jr("odata:count", true);
			if (!Stg.l(totalRecords)) 
			{
				this.output.Nt(indent + "<m:count>" + totalRecords + "</m:count>");
			}
		}

		/// <summary>
		/// Add a new entry to the response.
		/// </summary>
		/// <param name="nativeRequest">The original request</param>
		protected internal virtual void WriteEntry(SiM nativeRequest, SPr definition)
		{
			entryCount++;

			if (formatAsEntry)
			{
				// Formatting for single entry, but first validate exactly one data record
				if (!entryFound)
				{
					// First record found
					entryOutput = "<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>";
					entryOutput += BuildEntry(nativeRequest, definition);
					entryFound = true;
				}
				else
				{
					// Too many records found, query probably had OR's.
					this.errorOccurred = true;
					throw new Srj("rsb:dataservices", "Multiple entries found for key-based query.");
				}
			} 
			else 
			{
				this.output.Nt(BuildEntry(nativeRequest, definition));
		
				pendingCount++;
				if (pendingCount > 150) 
				{
					// Periodically flush pending output for large data sets
					this.WriteOutput(nativeRequest);
					pendingCount = 0;
				}
			}
		}

		/// <summary>
		/// Create final output tags for the ATOM entry.
		/// </summary>
		/// <param name="nativeRequest">The original request</param>
		protected internal virtual void WriteFooter(SiM nativeRequest)
		{
			if (!formatAsEntry)
			{
				string next = nativeRequest.o().R("odata:nexturl");
				if (next != null)
				{
					this.output.Nt("<link rel=\"next\" href=\"").Nt(next.Replace("&", "&amp;")).Nt("\" />\r\n");
				}

				this.output.Nt("</feed>\r\n");
				this.WriteOutput(nativeRequest);
			} 
			else 
			{
				if (entryFound)
				{
					this.output.Nt(entryOutput);
					this.WriteOutput(nativeRequest);
				}
			}
		}

		/// <summary>
		/// Publish column definitions and data in response.
		/// </summary>
		private string BuildEntry(SiM nativeRequest, SPr definition)
		{
			entryBuffer.S(0);
			
			// Create key
			this.BuildKey(definition);

			if (formatAsEntry) 
			{
				entryBuffer.Nt("<entry");
				entryBuffer.Nt((this.entryAttributes).ToString());
				entryBuffer.Nt(">\n");

				this.SetLocation(nativeRequest, (this.keyText).ToString());
			} 
			else 
			{
				entryBuffer.Nt("<entry>\n");
			}

			entryBuffer.Nt("<title>").Nt(rowKey).Nt("</title>");

			entryBuffer.Nt("<id>").Nt(Stg.w(baseUri) + Stg.w(this.tableName) + (this.keyText).ToString()).Nt("</id>");

			if (container != null && container.Length > 0) 
			{
				entryBuffer.Nt("<category term=\"Internal" + container + "Schema." + this.tableName + "\" scheme=\"http://schemas.microsoft.com/ado/2007/08/dataservices/scheme\" />");
			}

			if (this.keyColumn != null && (!Scj.Qk(definition.R(this.keyColumn))))
			{
				entryBuffer.Nt("<link rel=\"edit\" title=\"" + this.tableName + "\" href=\"" + this.tableName + (this.keyText).ToString() + "\"/>" );
			}

			entryBuffer.Nt("<content type=\"application/xml\">\n" + "\t\t<m:properties>\n");

			
			Sue enumerator = this.columns.B();
			while (enumerator.qf()) 
			{
				string columnName = (string) enumerator.qV();
		
				// If any specific columns were selected, skip those that weren't requested
				if ((this.selectedColumns.H() > 0) && (!this.selectedColumns.ContainsKey(columnName))) 
				{
					continue;
				}
		
				string dataValue =	definition.R(columnName);
				string dataType = 	GetDataType(columnName);

				columnName = GetColumnName(columnName);
				
				entryBuffer.Nt("<d:" +columnName);

				if (!Stg.l(dataType))
				{
					entryBuffer.Nt(" m:type=\"" + dataType + "\"");

					if (dataValue == null) 
					{
						entryBuffer.Nt(" m:null=\"true\"");
					}
					else 
					{
						if (dataType.Equals(EdmDateTime)) 
						{
							Scn zX = Scn.A(dataValue, false, System.Globalization.CultureInfo.InvariantCulture);
							dataValue = zX.AS(TimestampFormat);
						} 
						else if (dataType.Equals(EdmBoolean)) 
						{
							dataValue = (Scj.G(dataValue, false)) ? "true":"false";
						}
					}
				}

				if (dataValue == null) 
				{
					entryBuffer.Nt("/>");
				}
				else
				{
					entryBuffer.Nt(">" + Stg.w(dataValue) + "</d:" + columnName + ">");
				}
			}

			entryBuffer.Nt("\t\t</m:properties>\n");
			entryBuffer.Nt("</content>\n");
			entryBuffer.Nt("</entry>");

			return entryBuffer.ToString();
		}

		/// <summary>
		/// Retrieve the English Name for the specified column name.
		/// </summary>
		protected internal string GetColumnName(string columnName)
		{
			if ((Stg.l(columnName)) || (!this.columns.ContainsKey(columnName)))
			{
				return "";
			}

			ColumnInfo field = (ColumnInfo) this.columns.o((string) columnName);
			if (field != null)
			{
				return field.Name;
			}

			return "";
		}

		/// <summary>
		/// Retrieve the Data Type for the specified column name.
		/// </summary>
		protected internal string GetColumnType(string columnName)
		{
			if ((Stg.l(columnName)) || (!this.columns.ContainsKey(columnName)))
			{
				return "";
			}
			
			ColumnInfo field = (ColumnInfo) this.columns.o((string) columnName);
			if (field != null)
			{
				return field.DataType;
			}

			return "";
		}
	
		/// <summary>
		/// Standard OData key field.
		/// </summary>
		private string keyColumn = null;
		
		/// <summary>
		/// Holds output entry contents.
		/// </summary>
		protected internal Suv output = new Suv();

		/// <summary>
		/// Flag to track when entry contents have been initialized.
		/// </summary>
		private bool headerWritten = false;

		/// <summary>
		/// Flag to track when output entry is formatted for single response (avoid use of parent feed).
		/// </summary>
		private bool entryFound = false;

		/// <summary>
		/// Flag to track whether an exception has occurred.
		/// </summary>
		private bool errorOccurred = false;

		/// <summary>
		/// Convenience reference to output stream.
		/// </summary>
		public Srb OutputStream = null;

		/// <summary>
		/// Holds filtered table definition.
		/// </summary>
		protected internal SPr tableDefinition = null;

		/// <summary>
		/// Holds the pending output of a single entry response.
		/// </summary>
		private string entryOutput = "";
		
		/// <summary>
		/// Holds base URI for all entries.
		/// </summary>
		protected internal string baseUri = "";

		/// <summary>
		/// Holds path to source table name.
		/// </summary>
		protected internal string tableName = "";

		/// <summary>
		/// Tracks whether formatting has been requested for a specific row.
		/// </summary>
		private bool formatAsEntry = false;

		/// <summary>
		/// Holds unfiltered table definition.
		/// </summary>
		private Sig operation = null;

		/// <summary>
		/// Holds source request.
		/// </summary>
		private string requestSource = null;

		/// <summary>
		/// Holds user specified column list from original query.
		/// </summary>
		protected internal SuK selectedColumns = new SuK();

		/// <summary>
		/// Accumulates buffered output contents; needed because key may not be set when original output is written.
		/// </summary>
		private Suv entryBuffer = new Suv();

		/// <summary>
		/// Extra information output before the key is defined (after key is defined convert to attributes).
		/// </summary>
		private Suv entryAttributes = new Suv();

		/// <summary>
		/// Contents of original entry KEY field.
		/// </summary>
		protected internal Suv keyText = new Suv();

		/// <summary>
		/// Generic key for row being read.
		/// </summary>
		internal string rowKey = "";

		/// <summary>
		/// Holds mapping between internal column names and external names and data types.
		/// </summary>
		protected internal SuK columns = new SuK();
		
		/// <summary>
		/// Container for collection.
		/// </summary>
		private string container = "";

		/// <summary>
		/// Count duplicate/generic entries
		/// </summary>
		protected internal int entryCount = 0;

		/// <summary>
		/// Count of entries.
		/// </summary>
		protected internal int pendingCount = 0;

		/// <summary>
		/// Create and return a new ATOM response handler.
		/// </summary>
		public ResponseBase() : base()
		{
		}
		
	}
}
