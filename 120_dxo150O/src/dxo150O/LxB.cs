using System;
namespace dxo150O
{
	internal sealed class LxB : LxW, LxN
	{
		public LxZ I = null;

		private LNm output = new LNm();

		private bool headerWritten = false;

		private bool serverError = false;

		private LVs settings = null;

		private static string EdmxVersion = "1.0";

		private static string EdmxNamespace = "http://schemas.microsoft.com/ado/2007/06/edmx";

		private static string DataServicesNamespace = "http://schemas.microsoft.com/ado/2007/08/dataservices";

		private static string MetadataNamespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata";

		private static string EdmNamespace = "http://schemas.microsoft.com/ado/2007/05/edm";

		private static string Indent1 = "  ";

		private static string Indent2 = Indent1 + Indent1;

		private static string Indent3 = Indent2 + Indent1;

		private static string Indent4 = Indent3 + Indent1;

		private static string Indent5 = Indent4 + Indent1;

		/// <summary>
		/// Holds the container entries gathered across Kz calls; only Ha writes them, after all
		/// schema types.
		/// </summary>
		private string containerContent = "";

		private string containerName = "";

		internal string bgd = "";

		private void WriteHeader(LOW context)
		{
			headerWritten = true;
			string text = "";
			try
			{
				if (settings == null)
				{
					settings = context.R();
				}
				if (context.N("") != null)
				{
					context.N("").vS("Content-Type", "application/xml;charset=utf-8");
				}
				containerName = settings.g("odata:container");
				// A missing or empty odata:container falls back to a fixed name, and the schema is
				// named Internal, then that name, then Schema.
				if (containerName == null || containerName.Length <= 0)
				{
					containerName = "MelmeTroDB";
				}
				text += "<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\" ?>\r\n";
				text = text + "<edmx:Edmx Version=\"" + EdmxVersion + "\" xmlns:edmx=\"" + EdmxNamespace + "\">\r\n";
				text = text + Indent1 + "<edmx:DataServices xmlns:m=\"http://schemas.microsoft.com/ado/2007/08/dataservices/metadata\" m:DataServiceVersion=\"2.0\">\r\n";
				text = text + Indent2 + "<Schema Namespace=\"Internal" + containerName + "Schema\" xmlns:d=\"" + DataServicesNamespace + "\" xmlns:m=\"" + MetadataNamespace + "\" xmlns=\"" + EdmNamespace + "\">\r\n";
				output.nD(text);
			}
			catch (CodedException ex)
			{
				vu(context, ex);
			}
		}

		public void Ha(LOW context)
		{
			if (!headerWritten)
			{
				WriteHeader(context);
			}
			output.nD(Indent3 + "<EntityContainer Name=\"" + containerName + "\" m:IsDefaultEntityContainer=\"true\">\r\n");
			output.nD(containerContent);
			output.nD(Indent3 + "</EntityContainer>\r\n");
			output.nD(Indent2 + "</Schema>\r\n");
			output.nD(Indent1 + "</edmx:DataServices>\r\n</edmx:Edmx>\r\n");
			Flush(context);
		}

		/// <summary>
		/// Sets the HTTP status only while it is below 400, so an earlier error status is kept; the
		/// status is 400 unless serverError is set. Any failure while reporting is swallowed.
		/// </summary>
		public void vu(LOW context, CodedException error)
		{
			LfA handler = LBO.N();
			try
			{
				if (handler.l().C() < 400)
				{
					if (serverError)
					{
						handler.l().Y(500, error.N());
					}
					else
					{
						handler.l().Y(400, error.N());
					}
				}
				handler.l().O();
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Maps a column type by its lowercased prefix: date to Edm.DateTime, int to Edm.Int32,
		/// double, bool and decimal to their Edm types, and anything else to Edm.String with
		/// MaxLength. Key columns get Nullable false, and Boolean and Decimal carry no Nullable
		/// attribute. Example: ("id", "integer", "", "true") yields a tab followed by Property
		/// Name="id" Type="Edm.Int32" Nullable="false"/&gt;.
		/// </summary>
		private string BuildProperty(string name, string dataType, string size, string isKey)
		{
			// MaxLength becomes Max when LDC.P holds for size; otherwise the size text is used as
			// is.
			string maxLength = (LDC.P(size) ? "Max" : size);
			string nullable = "true";
			if (isKey.ToLower().Equals("true"))
			{
				nullable = "false";
			}
			string property = "\t<Property Name=\"" + name + "\" Type=\"";
			string type = dataType.ToLower().Trim();
			if (type.StartsWith("date") || type.StartsWith("datetime"))
			{
				property = property + "Edm.DateTime\" Nullable=\"" + nullable + "\"";
			}
			else if (type.StartsWith("int") || type.StartsWith("integer"))
			{
				property = property + "Edm.Int32\" Nullable=\"" + nullable + "\"";
			}
			else if (type.StartsWith("double"))
			{
				property = property + "Edm.Double\" Nullable=\"" + nullable + "\"";
			}
			else if (type.StartsWith("bool") || type.StartsWith("boolean"))
			{
				property += "Edm.Boolean\"";
			}
			else if (type.StartsWith("decimal"))
			{
				property += "Edm.Decimal\"";
			}
			else
			{
				property = property + "Edm.String\" Nullable=\"" + nullable + "\" MaxLength=\"" + maxLength + "\" ";
				property += "FixedLength=\"false\" ";
			}
			property += "/>\r\n";
			return property;
		}

		public void HG(LOW context)
		{
		}

		public void Kz(LOW context, LVs item)
		{
			if (!headerWritten)
			{
				WriteHeader(context);
			}
			// An odata:type of action makes the item a function import; any other value, or none,
			// makes it an entity type.
			string text = item.g("odata:type");
			if (text != null && text.Equals("action"))
			{
				WriteFunctionImport(context, item);
			}
			else
			{
				WriteEntityType(context, item);
			}
		}

		private void WriteEntityType(LOW context, LVs item)
		{
			// Column data comes as parallel lists indexed alike, so iskey, cdatatype and csize
			// need an entry for each name. iskey may not be null, because it is lowercased. An
			// item without column names adds nothing, not even an EntitySet.
			LGY columns = item.vy("odata:cname", false);
			string table = item.g("odata:table");
			string entityType = "";
			string keys = "";
			string properties = "";
			if (columns == null)
			{
				return;
			}
			containerContent = containerContent + Indent4 + "<EntitySet Name=\"" + table + "\" EntityType=\"Internal" + containerName + "Schema." + table + "\" />\r\n";
			for (int i = 0; i < columns.R(); i++)
			{
				string columnName = LDC.FU((string)columns.i(i));
				string isKey = (string)item.vy("odata:iskey", false).c(i);
				string dataType = (string)item.vy("odata:cdatatype", false).c(i);
				string size = (string)item.vy("odata:csize", false).c(i);
				// Each key column adds a PropertyRef; with no key columns, the Key element is
				// written empty.
				if (isKey.ToLower().Equals("true"))
				{
					keys = keys + Indent5 + "<PropertyRef Name=\"" + columnName + "\" />\r\n";
				}
				properties += BuildProperty(columnName, dataType, size, isKey);
			}
			entityType = Indent3 + "<EntityType Name=\"" + table + "\">\r\n";
			entityType = entityType + Indent4 + "<Key>\r\n";
			entityType += keys;
			entityType = entityType + Indent4 + "</Key>\r\n";
			entityType += properties;
			entityType = entityType + Indent3 + "</EntityType>\r\n";
			output.nD(entityType);
			Flush(context);
		}

		private void WriteFunctionImport(LOW context, LVs item)
		{
			// Parameters come as parallel lists of names, prequired and pmode. Input parameters
			// become Edm.String In parameters, output parameters are gathered for a return type,
			// and other modes are ignored.
			LGY parameters = item.vy("odata:pname", false);
			string action = item.g("odata:action");
			if (parameters == null)
			{
				return;
			}
			LGY outputs = new LGY();
			LNm parameterXml = new LNm();
			for (int i = 0; i < parameters.R(); i++)
			{
				string name = (string)parameters.i(i);
				string required = (string)item.vy("odata:prequired", false).c(i);
				string mode = (string)item.vy("odata:pmode", false).c(i);
				if (LNG.b(mode, "input"))
				{
					parameterXml.nD(Indent5 + "<Parameter Name=\"" + name + "\" Type=\"Edm.String\" Mode=\"In\" ");
					if (required != null && LNG.b(required, "true"))
					{
						parameterXml.nD("Nullable=\"false\" ");
					}
					parameterXml.nD("/>\r\n");
				}
				else if (LNG.b(mode, "output"))
				{
					outputs.Add(name);
				}
			}
			containerContent = containerContent + Indent4 + "<FunctionImport Name=\"" + action + "\" ";
			// With outputs, the import returns a collection of a ComplexType named after the
			// action plus Output, and all its properties are strings. The ComplexType goes into
			// the buffer and reaches the stream at the next flush.
			if (outputs.R() > 0)
			{
				containerContent = containerContent + "ReturnType=\"Collection(Internal" + containerName + "Schema." + action + "Output)\"";
				LNm complexType = new LNm("<ComplexType Name=\"" + action + "Output\">");
				for (int j = 0; j < outputs.R(); j++)
				{
					complexType.nD("<Property Name=\"" + (string)outputs.i(j) + "\" Type=\"Edm.String\"/>");
				}
				complexType.nD("</ComplexType>");
				output.nD(complexType.ToString());
			}
			containerContent += ">\r\n";
			containerContent = containerContent + Indent5 + parameterXml.ToString();
			containerContent = containerContent + Indent4 + "</FunctionImport>\r\n";
		}

		private void Flush(LOW context)
		{
			try
			{
				byte[] data = null;
				LxZ stream = I;
				data = LkD.h(output.ToString());
				if (stream == null && context.bkg != null)
				{
					stream = context.bkg;
				}
				if (stream != null)
				{
					stream.HX(data);
					stream.HK();
				}
				// Resetting the buffer after each write keeps text from being sent twice.
				output = new LNm();
			}
			catch (Exception ex)
			{
				throw new CodedException("rsb:ds_response", "Unable to write an ATOM feed to the response stream.The write failed because of the following error." + LkV.U(ex));
			}
		}
	}
}
