using System;
using dyo150a;
using dyo150f;
using dyo150w;
using dyo119X;

namespace dyo150f
{
	/// <summary>
	/// Creates an JSON output.
	/// </summary>
	internal sealed class JSONResponse2 : ResponseBase
	{
		/// <summary>
		/// Metadata data column
		/// </summary>
		public static string MetadataColumn = "__metadata";

		/// <summary>
		/// Uri column
		/// </summary>
		public static string UriColumn = "uri";

		/// <summary>
		/// Type column
		/// </summary>
		public static string TypeColumn = "type";

		/// <summary>
		/// Version to use in output.
		/// </summary>
		private string version;

		private int entryIndex = 0;
		

		/// <summary>
		/// Create and return a new JSON response handler.
		/// </summary>
		public JSONResponse2() : base()
		{
			entryIndex = 0;

			// Default the protocol version to use.
	
			version = "2.0";
		}
			
		private string entityTypeName = null;
		private string entityUri = null;


		/// <summary>
		/// Initialize a JSON entry handler.
		/// </summary>
		/// <param name="nativeRequest">The original request</param>
		public override void qU(SiM nativeRequest)
		{
			nativeRequest.B.S = null;
			base.qU(nativeRequest);		// Default any processing to parent handler

			string dataSet = tableDefinition.R("odata:container");
			string title = tableDefinition.R("odata:title");

			this.entityTypeName = "Internal" + dataSet + "Schema." +title;
			this.entityUri = this.baseUri + base.tableName;
		}
		
		/// <summary>
		/// Output an appropriate error message for the current output format..
		/// </summary>
		/// <param name="nativeRequest">The original request.</param>
		/// <param name="re">The exception that caused the error.</param>
		protected internal override void WriteError(SiM nativeRequest, Srj re)
		{
			string code = SrS.T(re.P());
			string message = SrS.T(re.S());
	
			this.output.Nt("{\r\n");
			this.output.Nt("\"error\": {\r\n");
			WriteProperty("code", ResponseBase.EdmString, code); this.WriteSeparator();

			this.output.Nt("\"message\": {\r\n");
			WriteProperty("lang", ResponseBase.EdmString, "en-US"); this.WriteSeparator();

			WriteProperty("value", ResponseBase.EdmString, message);
			this.output.Nt("\r\n}");

			this.output.Nt("\r\n}");

			this.output.Nt("\r\n}");
		}

		/// <summary>
		/// Create initial output tags for the JSON feed.
		/// </summary>
		/// <param name="nativeRequest">The original request</param>
		protected internal override void WriteHeader(SiM nativeRequest, SPr definition)
		{
	
			string callback = tableDefinition.Jr("odata:callback", true);
			if (!Stg.l(callback)) 
			{
				if (!IsCallbackName(callback))
				{
					throw new Srj("rsb:dataservices", "Invalid callback function name.");
				}
				this.output.Nt(callback).Nt("(");
			}

			if (this.version.Equals("1.0")) 
			{
				// Old format. JSONP must map very closely to xml format. Allows an array or a document as well as an object.
				this.output.Nt("{\r\n");
				this.output.Nt("\"d\" : ");
			} 
			else 
			{
				this.output.Nt("{\r\n");
				this.output.Nt("\"d\" : {\r\n");
				this.output.Nt("\"results\": ");
			}
			this.output.Nt("[");
		}

		/// <summary>
		/// Add a new entry to the response.
		/// </summary>
		/// <param name="nativeRequest">The original request</param>
		protected internal override void WriteEntry(SiM nativeRequest, SPr definition)
		{
			this.entryCount++;
			this.BuildKey(definition);
			this.SetLocation(nativeRequest, (this.keyText).ToString());

			if (this.entryIndex > 0)
			{
				this.output.Nt(", ");
			}
			this.output.Nt("\r\n{");
			
			this.WriteMetadata(entityUri, this.entityTypeName);

			Sue enumerator = this.columns.B();
			while (enumerator.qf())
			{
				string columnName = (string) enumerator.qV();

				// If any specific columns were selected, skip those that weren't requested
				if ((this.selectedColumns.H() > 0) && (!this.selectedColumns.ContainsKey(columnName))) 
				{
					continue;
				}

				string type = this.GetDataType(columnName);

				// Skip if no data type found.
				if (type.Length <= 0)
				{
					continue;
				}

				string value = definition.R(columnName);
				this.WriteSeparator();

				
				columnName = GetColumnName(columnName);

				this.WriteProperty(columnName, type, value);
			}

			this.output.Nt("\r\n}");
			

			this.pendingCount++;
			if (pendingCount > 150) 
			{
				// Periodically flush pending output for large data sets
				this.WriteOutput(nativeRequest);
				this.pendingCount = 0;
			}
			this.entryIndex++;
		}

		/// <summary>
		/// Create final output tags for the JSON feed.
		/// </summary>
		/// <param name="nativeRequest">The original request</param>
		protected internal override void WriteFooter(SiM nativeRequest)
		{
			this.output.Nt("\r\n]");
			
			if (this.version.Equals("1.0"))
			{
				this.output.Nt("}");
			}
			else 
			{
				string next = nativeRequest.o().R("odata:nexturl");
				if (next != null)
				{
					this.output.Nt(", \"__next\": \"" + SrS.T(next) + "\"\r\n");
				}

				string totalRecords = tableDefinition.Jr("odata:count", true);
				if (!Stg.l(totalRecords)) 
				{
					this.output.Nt(", \"__count\": \"" + SrS.T(totalRecords) + "\"\r\n");
				}
				else
				{
					this.output.Nt("\r\n");
				}

				this.output.Nt("}\r\n");
				this.output.Nt("}");

				
			}

			string callback = tableDefinition.Jr("odata:callback", true);
			if (!Stg.l(callback) && IsCallbackName(callback)) 
			{
				this.output.Nt(");");
			}

			this.WriteOutput(nativeRequest);
		}

		/// <summary>
		/// Generate a standard attributes section with type, uri.
		/// </summary>
		private void WriteMetadata(string id, string property)
		{
			this.output.Nt("\r\n")
				.Nt((char) 34).Nt(JSONResponse2.MetadataColumn).Nt((char) 34).Nt(": {\r\n");

			if (id != null)
			{
				this.output.Nt((char) 34).Nt(JSONResponse2.UriColumn).Nt((char) 34).Nt(": ");
				this.output.Nt((char) 34).Nt(id); this.output.Nt(this.keyText.ToString()); this.output.Nt((char) 34);
			}

			if (property != null) 
			{
				if (id != null)
				{
					this.WriteSeparator();
				}
				this.output.Nt((char) 34).Nt(JSONResponse2.TypeColumn).Nt((char) 34).Nt(": ").Nt((char) 34).Nt(property).Nt((char) 34);
				this.output.Nt("\r\n");
			}
			this.output.Nt("}");
		}

		/// <summary>
		/// Check that a callback name consists only of identifier characters.
		/// </summary>
		private static bool IsCallbackName(string name)
		{
			foreach (char c in name)
			{
				if (!(char.IsLetterOrDigit(c) || c == '_' || c == '$' || c == '.'))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Insert a standard separator for an attribute entry.
		/// </summary>
		private void WriteSeparator()
		{
			this.output.Nt((char) 44).Nt((char) 32);
		}
		
		/// <summary>
		/// Add an attribute entry with optional data type.
		/// </summary>
		private void WriteProperty(string name, string type, string val)
		{
			if ((name == null) || (type == null))
			{
				return;
			}

			this.output.Nt((char) 34).Nt(name).Nt((char) 34).Nt(": ");

			// Determine if text format must be used for this attribute
			if (val == null)
			{
				this.output.Nt("null");
			}
			else
			{
				if (type.Equals(ResponseBase.EdmString) || type.Equals(ResponseBase.EdmDouble)) 
				{
					// String/Double is passed through to output stream unchanged
					this.output.Nt((char) 34).Nt(SrS.T(val)).Nt((char) 34).Nt((char) 32);
				} 
				else 
				{
					if (type.Equals(ResponseBase.EdmDateTime))
					{
						// Dates must conform to JSON specs
						this.output.Nt((char) 34).Nt(SrS.v(val)).Nt((char) 34);
					}
					else
					{
						if (type.Equals(ResponseBase.EdmInt32))
						{
							// Numbers are passed through to output stream unchanged
							long number;
							if (long.TryParse(val, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out number))
							{
								this.output.Nt(val);
							}
							else
							{
								this.output.Nt((char) 34).Nt(SrS.T(val)).Nt((char) 34);
							}
						}
						else
						{
							if (type.Equals(ResponseBase.EdmBoolean))
							{
								// Booleans must conform to JSON specs
								this.output.Nt(SrS.n(val));
							}
							else
							{
								if (type.Equals(ResponseBase.EdmDecimal))
								{
									// Handle decimals
									this.output.Nt(SrS.T(val));
								}
							}
						}
					}
				}
			}

		}
	}
}
