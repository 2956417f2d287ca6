/*
 * Turns a stored procedure call into an HTTP POST request and executes it. BuildRequest fetches
 * the procedure's parameter metadata and reads each value from the request headers. The
 * partitionkey parameter supplies the partition key header and, through its attributes, the
 * procedure and collection ids. Every other value goes into a JSON array body. Operation settings,
 * auth token, date and URL headers are then set, and a QueryRequest runs with them.
 */
using System;
using System.Text;

namespace CosmosDb.Metadata
{
	internal class StoredProcedureRequestBuilder : DocumentDbBase, IAuthStep
	{

		public void BuildRequest(RequestContext context)
		{
			this.InitializeFromContext(context);
			ProcedureParameterInfo[] parameters;
			string schema;
			string procedureId;
			string collectionId;
			StringAccumulator arguments;
			string value;
			string schemaId;
			// Only procedure calls are handled; anything else gets the 500 error at the end.
			bool flag = !this.Query.IsProcedureCall();
			if (!flag)
			{
				try
				{
					// Metadata is looked up by the qualified procedure's name if present, else the
					// procedure's name, else the raw procedure name; any failure is wrapped in
					// ProviderException.
					flag = this.Query.GetQualifiedProcedure() == null;
					if (!flag)
					{
						parameters = Connection.GetProcedureParameters("", "", this.Query.GetQualifiedProcedure().GetName());
					}
					else
					{
						flag = this.Query.GetProcedure() == null;
						if (!flag)
						{
							parameters = Connection.GetProcedureParameters("", "", this.Query.GetProcedure().GetName());
						}
						else
						{
							parameters = Connection.GetProcedureParameters("", "", this.Query.GetProcedureName());
						}
					}
				}
				catch (Exception ex)
				{
					throw new ProviderException(ex);
				}
				schema = Connection.GetProperty("schema");
				procedureId = "";
				collectionId = "";
				arguments = new StringAccumulator();
				foreach (ProcedureParameterInfo parameter in parameters)
				{
					value = RequestHeaders.GetValue(parameter.GetName());
					flag = !ConnectionStringUtil.EqualsIgnoreCase(parameter.GetName(), "partitionkey");
					if (!flag)
					{
						flag = ConnectionStringUtil.IsNullOrEmpty(value);
						if (!flag)
						{
							procedureId = parameter.GetAttribute("OTHER:SPRID");
							collectionId = parameter.GetAttribute("OTHER:SPCOL");
							// A partition key value p1 becomes the header ["p1"]. The procedure
							// and collection ids come only from this parameter, so without one
							// they stay empty.
							RequestHeaders.Set("partitionkey", "[\"" + EscapeJsonString(value) + "\"]");
							flag = !ConnectionStringUtil.IsNullOrEmpty(schema);
							if (!flag)
							{
								// An empty connection schema falls back to the parameter's schema
								// name.
								schema = parameter.GetSchemaName();
							}
						}
						else
						{
							throw ErrorMessageFactory.CreateException("500", "Partition key value parameter is required in order to execute the operation.", new object[0]);
						}
					}
					else
					{
						flag = arguments.GetLength() == 0;
						if (!flag)
						{
							arguments.Append(",");
						}
						// Other values are escaped, quoted and comma-joined, so values a and b"c
						// give postdata ["a","b\"c"].
						arguments.Append("\"").Append(EscapeJsonString(value)).Append("\"");
					}
				}
				// Base settings are set up before the schema resource id is resolved, then the
				// override replaces them with an ExecuteProcedure context.
				base.InitializeOperationSettings(context);
				schemaId = this.GetSchemaResourceId(schema);
				this.InitializeOperationSettings(context);
				RequestHeaders.Set("issp", "true");
				RequestHeaders.Set("token", CreateAuthToken("POST", procedureId.ToLower(), "sprocs"));
				RequestHeaders.Set("postdata", "[" + arguments.ToString() + "]");
				RequestHeaders.Set("repeatelementxpath", "/");
				RequestHeaders.Set("x-ms-date", RequestDate);
				RequestHeaders.Set("requesttype", "POST");
				RequestHeaders.Set("url", this.AccountEndpoint + "/dbs/" + schemaId + "/colls/" + collectionId + "/sprocs/" + procedureId);
				RequestContext.Execute(new QueryRequest(), RequestHeaders);
			}
			else
			{
				throw ErrorMessageFactory.CreateException("500", "Currently only stored procedures are supported.", new object[0]);
			}
		}

		private static string EscapeJsonString(string text)
		{
			if (text == null)
			{
				return null;
			}
			StringBuilder sb = new StringBuilder();
			foreach (char c in text)
			{
				switch (c)
				{
					case '"':
						sb.Append("\\\"");
						break;
					case '\\':
						sb.Append("\\\\");
						break;
					default:
						if (c < ' ')
						{
							sb.Append("\\u").Append(((int)c).ToString("x4"));
						}
						else
						{
							sb.Append(c);
						}
						break;
				}
			}
			return sb.ToString();
		}

		public string GetResourceLink()
		{
			string link = null;
			return link;
		}

		/// <summary>
		/// Keeps the ExecuteProcedure settings on the instance and also under the opSettings item
		/// of RequestContext.
		/// </summary>
		protected internal override void InitializeOperationSettings(RequestContext context)
		{
			this.OperationSettings = new HttpRequestContext(context);
			this.OperationSettings.SetOperation(RequestOperation.ExecuteProcedure);
			RequestContext.SetItem("opSettings", this.OperationSettings);
		}

		public StoredProcedureRequestBuilder() : base()
		{
		}
	}
}
