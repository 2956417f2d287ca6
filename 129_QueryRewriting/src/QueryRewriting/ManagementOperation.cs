/*
 * Runs write operations against the server's REST API, chosen by the operationName parameter:
 * posting an event to the event collector, or creating, updating or deleting an index. Each path
 * appends its endpoint to BaseUrl, writes url, requesttype and sometimes postdata into
 * connectionSettings, then sends the request. The index operations build their form body from the
 * operation's parameter definitions and map response fields to output columns by XPath. HTTP
 * errors other than 401 and 500 become Success, ErrorCode and ErrorMessage output rather than
 * exceptions, and an unmatched operation name does nothing.
 */
using System;
using System.Collections.Generic;

namespace QueryRewriting
{
	internal class ManagementOperation : SearchQueryExecutor, IOperation
	{
		public void Execute(OAuthContext context)
		{
			this.Initialize(context);
			string text = this.requestContext.Mf("operationName");
			// RequestUrl is reset to BaseUrl first, so each endpoint suffix is appended to a clean
			// base.
			this.RequestUrl = this.BaseUrl;
			bool flag = Compare.sm(text, "CreateHTTPEventProcedure");
			if (flag)
			{
				this.SendEvent();
			}
			else
			{
				flag = Compare.sm(text, "CreateIndex");
				if (flag)
				{
					this.CreateIndex();
				}
				else
				{
					flag = Compare.sm(text, "UpdateIndex");
					if (flag)
					{
						this.UpdateIndex();
					}
					else
					{
						flag = Compare.sm(text, "DeleteIndex");
						if (flag)
						{
							this.DeleteIndex();
						}
					}
				}
			}
		}

		private void SendEvent()
		{
			string text = this.connectionSettings.XD("ContentType");
			bool flag = !Compare.sm(text, "json") && !Compare.sm(text, "rawtext");
			if (flag)
			{
				throw ErrorFactory.p("403", "The allowed value for Content Type are JSON or RAWTEXT.");
			}
			// RAWTEXT posts to the raw endpoint with ChannelGUID as the channel query value. Any
			// other type that passed the check goes to the event endpoint.
			flag = Compare.sm(text, "RAWTEXT");
			if (flag)
			{
				this.RequestUrl = this.RequestUrl +
				         "services/collector/raw?channel=" +
				         this.connectionSettings.XD("ChannelGUID");
			}
			else
			{
				this.RequestUrl += "services/collector/event";
			}
			this.connectionSettings.aC("url", this.RequestUrl);
			this.connectionSettings.aC("requesttype", "post");
			this.connectionSettings.aC("postdata", this.connectionSettings.XD("EventContent"));
			this.TypeRegistry = new ResponseReader2();
			ResultRecord[] results = ExecuteOperation(this.TypeRegistry, this.connectionSettings, this.operationSettings);
			// The text field of the first response row becomes the Success output.
			this.requestContext.aD("Success", results[0].XD("text"));
			this.requestContext.gq();
		}

		private void CreateIndex()
		{
			this.RequestUrl += "services/data/indexes";
			// Result rows are located through the RepeatElementXPath setting.
			this.operationSettings.n(ResultLimit.XPath);
			this.operationSettings.H(this.connectionSettings.XD("RepeatElementXPath"));
			this.connectionSettings.aC("url", this.RequestUrl);
			this.connectionSettings.aC("requesttype",
			             "post");
			this.connectionSettings.aC("postdata",
			            SearchQueryExecutor.BuildQueryString(this.GetPostParameters("CreateIndex")));
			// Output columns get XPaths built from the XPath setting plus each column's relative
			// path placed in the s:key[@name={0}] template.
			this.MapOutputColumns("CreateIndex", this.connectionSettings.XD("XPath"),
			       "s:key[@name={0}]");
			this.TypeRegistry = new ResponseReader2();
			this.ExecuteWithCallback();
		}

		private void UpdateIndex()
		{
			string text = this.connectionSettings.XD("Name");
			this.RequestUrl = this.RequestUrl +
			         "services/data/indexes/" +
			         text;
			this.operationSettings.n(ResultLimit.XPath);
			this.operationSettings.H(this.connectionSettings.XD("RepeatElementXPath"));
			this.connectionSettings.aC("url", this.RequestUrl);
			this.connectionSettings.aC("requesttype",
			             "post");
			ParameterMap parameterMap = this.GetPostParameters("UpdateIndex");
			// name is dropped from the body because it is already part of the URL path.
			parameterMap.Remove("name");
			this.connectionSettings.aC("postdata", SearchQueryExecutor.BuildQueryString(parameterMap));
			this.MapOutputColumns("UpdateIndex",
			       this.connectionSettings.XD("XPath"), "s:key[@name={0}]");
			this.TypeRegistry = new ResponseReader2();
			this.ExecuteWithCallback();
		}

		private void DeleteIndex()
		{
			string text = this.connectionSettings.XD("Name");
			this.RequestUrl = this.RequestUrl +
			         "services/data/indexes/" +
			         text;
			this.operationSettings.n(ResultLimit.XPath);
			this.operationSettings.H(this.connectionSettings.XD("RepeatElementXPath"));
			this.connectionSettings.aC("url", this.RequestUrl);
			this.connectionSettings.aC("requesttype",
			             "delete");
			this.TypeRegistry = new ResponseReader2();
			try
			{
				// Delete passes no row callback; success is reported directly once the call
				// returns without error.
				ApplyOperation(this.TypeRegistry, this.connectionSettings, null, this.operationSettings);
				this.requestContext.aD("Success", "true");
				this.requestContext.gq();
			}
			catch (ConnectorException ex)
			{
				this.HandleError(ex);
			}
		}

		private ParameterMap GetPostParameters(string operation)
		{
			ParameterMap parameterMap = new ParameterMap();
			// Only definitions whose W() is 1 contribute, keyed by their other:internalname.
			// Values for which Compare.yO holds are left out of the body.
			ParameterDefinition[] array = OperationHelper.x(this.requestContext, operation);
			foreach (ParameterDefinition parameter in array)
			{
				bool flag = parameter.W() != 1;
				if (!flag)
				{
					string text = parameter.BY("other:internalname");
					string text2 = this.connectionSettings.XD(parameter.u());
					bool flag2 = !Compare.yO(text2);
					if (flag2)
					{
						parameterMap.F(text, text2);
					}
				}
			}
			return parameterMap;
		}

		private void MapOutputColumns(string operation, string xpath, string idTemplate)
		{
			ParameterDefinition[] array = OperationHelper.x(this.requestContext, operation);
			foreach (ParameterDefinition parameter in array)
			{
				// Definitions with W() equal to 6 are mapped, except Success, ErrorCode and
				// ErrorMessage, which the code fills itself.
				bool flag = parameter.W() != 6;
				if (!flag)
				{
					string text = parameter.u();
					bool flag2 = !Compare.oh(ManagementOperation.outputColumns, text, true);
					if (flag2)
					{
						string text2 = parameter.BY("other:relativeXPath");
						// The column's relative path is merged into the template through
						// Compare.Ow and then appended to the base XPath.
						text2 = Compare.Ow(idTemplate, text2);
						string text3 = xpath + text2;
						QueryExecutorBase.SetElementNames(this.connectionSettings, text, text3);
					}
				}
			}
		}

		private void ExecuteWithCallback()
		{
			try
			{
				ApplyOperation(this.TypeRegistry, this.connectionSettings, new ManagementOperation.SuccessCallback(this.requestContext), this.operationSettings);
			}
			catch (ConnectorException ex)
			{
				this.HandleError(ex);
			}
		}

		private void HandleError(ConnectorException error)
		{
			// The reader's status code decides the outcome: 401 and 500 are rethrown. Any other
			// code, for example 404, is reported as a row with Success false plus the code and
			// message.
			int num = this.TypeRegistry.efi.p();
			string text = Compare.le(error);
			bool flag = num != 401 && num != 500;
			if (flag)
			{
				this.requestContext.aD("Success", "false");
				this.requestContext.aD("ErrorCode", num.ToString());
				this.requestContext.aD("ErrorMessage", text);
				this.requestContext.gq();
			}
			else
			{
				throw error;
			}
		}

		public string GetDisplayName()
		{
			string result = null;
			return result;
		}

		/// <summary>
		/// Columns filled directly by the code, so MapOutputColumns excludes them from XPath
		/// mapping.
		/// </summary>
		private static string[] outputColumns = new string[]
		{
			"Success",
			"ErrorCode",
			"ErrorMessage"
		};

		/// <summary>
		/// Marks each returned row as successful before gq is called on it.
		/// </summary>
		private sealed class SuccessCallback : IRowCallback
		{
			public SuccessCallback(OAuthContext context)
			{
				this.context = context;
			}

			public void OnResult(ResultRecord record)
			{
				record.aC("Success", "true");
				this.context.gq();
			}

			private OAuthContext context;
		}

		public ManagementOperation() : base()
		{
		}
	}
}
