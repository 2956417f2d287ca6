/*
 * Maps the Action input onto one REST call and hands it to context.CU, with this object as the
 * response handler. Import sends an INSERT to leads.json through MarketoRestWriter, with file,
 * format and the optional lookupField, listId and partitionName query parameters. GetStatus,
 * GetFailuresFile and GetWarningsFile read leads/batch/{BatchId} resources through
 * RestQueryOperation. Exceptions from CU are wrapped in MarketoException, and an unknown action
 * raises MarketoException2.
 */
using System;
using System.Runtime.CompilerServices;
namespace CertificateHelpers
{
	internal class MarketoImportLeadsOperation : ConnectorBase, IOperation
	{
		internal RequestContext context;
		internal int ResultIndex = -1;
		public string GetDescription()
		{
			TextBuilder builder = new TextBuilder();
			builder.mN("<rsb:info                    desc='Performs the desired procedure, setting up the connection first.'>");
			builder.mN("<input name='*'              desc='Inputs may vary for various operations.' />");
			builder.mN("<output name='*'             desc='Entities may be returned with many values.' />");
			builder.mN("</rsb:info>");
			string result = builder.ToString();
			return result;
		}
		public void Execute(RequestContext context)
		{
			this.context = context;
			AttributeBag attributes = this.context.pp();
			ConnectionHelper.CopyConnectionAttributes(this.context, attributes);
			// UseBulk=TRUE is set before the action is examined, so every action, including the
			// reads, carries it.
			attributes.SetAttr("UseBulk", "TRUE");
			string action = this.context.pJ("Action");
			if (StringHelper.M(action, "Import"))
			{
				attributes.SetAttr("Operation", "INSERT");
				attributes.SetAttr("Resource", "leads.json");
				// Each parameter is appended as a name followed by its value, which keeps the
				// QueryParamName and QueryParamValue lists in step. An optional input for which
				// ValueHelper.xD is true is left out of both lists.
				attributes.AppendAttr("QueryParamName", "file");
				attributes.AppendAttr("QueryParamValue", context.pJ("File"));
				attributes.AppendAttr("QueryParamName", "format");
				attributes.AppendAttr("QueryParamValue", context.pJ("Format"));
				if (!ValueHelper.xD(context.pJ("LookupField")))
				{
					attributes.AppendAttr("QueryParamName", "lookupField");
					attributes.AppendAttr("QueryParamValue", context.pJ("LookupField"));
				}
				if (!ValueHelper.xD(context.pJ("ListId")))
				{
					attributes.AppendAttr("QueryParamName", "listId");
					attributes.AppendAttr("QueryParamValue", context.pJ("ListId"));
				}
				if (!ValueHelper.xD(context.pJ("PartitionName")))
				{
					attributes.AppendAttr("QueryParamName", "partitionName");
					attributes.AppendAttr("QueryParamValue", context.pJ("PartitionName"));
				}
				try
				{
					this.context.CU(new MarketoRestWriter(), attributes, this);
				}
				catch (Exception ex)
				{
					throw new MarketoException(ex);
				}
			}
			else if (StringHelper.M(action, "GetStatus"))
			{
				string batchId = this.context.pJ("BatchId");
				// BatchId is inserted as given; BatchId 12 gives the resource leads/batch/12.json.
				attributes.SetAttr("Resource", "leads/batch/" + batchId + ".json");
				try
				{
					this.context.CU(new RestQueryOperation(), attributes, this);
				}
				catch (Exception ex)
				{
					throw new MarketoException(ex);
				}
			}
			else if (StringHelper.M(action, "GetFailuresFile") || StringHelper.M(action, "GetWarningsFile"))
			{
				string batchId = this.context.pJ("BatchId");
				if (StringHelper.M(action, "GetFailuresFile"))
				{
					attributes.SetAttr("Resource", "leads/batch/" + batchId + "/failures.json");
				}
				else
				{
					attributes.SetAttr("Resource", "leads/batch/" + batchId + "/warnings.json");
				}
				// A FilePath input is passed on as SaveDataFile. Without it, ParseResponse is set
				// to FALSE instead.
				if (!ValueHelper.xD(context.pJ("FilePath")))
				{
					attributes.SetAttr("SaveDataFile", context.pJ("FilePath"));
				}
				else
				{
					attributes.SetAttr("ParseResponse", "FALSE");
				}
				try
				{
					this.context.CU(new RestQueryOperation(), attributes, this);
				}
				catch (Exception ex)
				{
					throw new MarketoException(ex);
				}
			}
			else
			{
				throw new MarketoException2("ImportLeads", "Invalid action value specified.");
			}
		}
		/// <summary>
		/// Copies ResponseData into FileData when ValueHelper.xD is false for it, and calls
		/// this.context.pm in every case. Execute must therefore have stored the context first.
		/// </summary>
		public void ProcessResponse(AttributeBag attributes)
		{
			if (!ValueHelper.xD(attributes.GetAttr("ResponseData")))
			{
				attributes.SetAttr("FileData", attributes.GetAttr("ResponseData"));
			}
			this.context.pm();
		}
	}
}
