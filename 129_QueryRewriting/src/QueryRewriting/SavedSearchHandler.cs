/*
 * Creates or updates a saved search on the server from one input record. The action field picks
 * CREATE or UPDATE, and any other value throws. Create posts to the saved-searches collection,
 * user-scoped according to usercontext. Update first fetches the named search to learn its edit
 * link and then posts to that link. Record fields are sent as form fields named by their parameter
 * definitions. A WARN message from the server becomes the Message output instead of an error.
 */
using System;
using System.Collections.Generic;

namespace QueryRewriting
{
	internal class SavedSearchHandler : IOperation, ISavedSearchAware, ISavedSearchResultSink
	{
		public void Execute(OAuthContext context)
		{
			SchemaReader schemaReader = (SchemaReader)context.Mg("connection");
			ResultRecord record = context.gP();
			string a = record.XD("action");
			bool flag = Compare.sm(a, "CREATE");
			bool flag2 = Compare.sm(a, "UPDATE");
			SavedSearchHandle handle;
			bool flag3 = flag;
			if (flag3)
			{
				handle = OperationHelper.m(context, "CreateSavedSearch");
			}
			else
			{
				bool flag4 = flag2;
				if (!flag4)
				{
					throw new ConnectorException("SavedSearch", "Invalid action.");
				}
				handle = OperationHelper.m(context, "UpdateSavedSearch");
			}
			string[] array = record.gB();
			string text = schemaReader.ET("url");
			// One trailing slash is removed, so paths beginning with / can be appended.
			text = (text.EndsWith("/") ? text.Remove(text.Length - 1, 1) : text);
			string text2;
			if (flag3)
			{
				string text3 = record.XD("usercontext");
				bool flag5 = Compare.yO(text3);
				if (flag5)
				{
					text2 = text + "/services/saved/searches?output_mode=json";
				}
				else
				{
					// User-scoped creation goes under servicesNS/<user>/search, for example
					// servicesNS/admin/search/saved/searches.
					text2 = text + "/servicesNS/" + text3 + "/search/saved/searches?output_mode=json";
				}
			}
			else
			{
				string text3 = record.XD("name");
				text2 = text + "/services/saved/searches/" + text3 + "?output_mode=json";
			}
			HttpRequest request = OperationHelper.SL(schemaReader);
			request.Ol(text2);
			request.qE("application/x-www-form-urlencoded");
			KeyedMap<string, string[]> errorPaths = new KeyedMap<string, string[]>();
			// Server errors are read from json/messages: type supplies the error code and text
			// supplies the message.
			errorPaths.c("errorcodepath", new string[]
			{
				"/json/messages/type"
			});
			errorPaths.c("errormessagepath", new string[]
			{
				"/json/messages/",
				"/json/messages/text"
			});
			ResponseCollector collector = new ResponseCollector(errorPaths);
			ResponseReader responseReader = new ResponseReader(context);
			Exchange exchange = new Exchange(request, responseReader);
			exchange.G(this);
			responseReader.e(this);
			responseReader.XG(collector);
			responseReader.oC(new CacheList<string>());
			bool flag6 = flag2;
			if (flag6)
			{
				// For update, a first exchange reads /json/entry/links. ApplyEditLink keeps only
				// the first edit value seen, and an error collected here stops the update.
				responseReader.G("/json/entry/links");
				exchange.c();
				responseReader.Z();
				bool flag7 = collector.p() != null;
				if (flag7)
				{
					throw collector.p();
				}
				// The edit link is appended directly to the trimmed url, so it is used as a path
				// beginning with /.
				text2 = text + this.editLink + "?output_mode=json";
				request.Ol(text2);
				exchange = new Exchange(request, responseReader);
			}
			string[] array2 = array;
			for (int i = 0; i < array2.Length; i++)
			{
				string text4 = array2[i];
				try
				{
					ParameterDefinition parameter = handle.y(text4);
					// Fields whose definition sets other:ignore are skipped, and
					// internalcolumnname, when given, renames the form field. Any exception for a
					// field, such as a missing definition, silently drops that field.
					bool flag8 = Compare.sc(parameter.BY(SavedSearchHandler.IgnoreKey), false);
					if (!flag8)
					{
						string text5 = parameter.BY("internalcolumnname");
						string key = Compare.yO(text5) ? text4 : text5;
						string value = record.XD(text4);
						exchange.n().c(key, value);
					}
				}
				catch (Exception)
				{
				}
			}
			exchange.d();
			string key2 = null;
			bool flag9 = collector.p() != null;
			if (flag9)
			{
				ConnectorException rc = collector.p();
				// Only a WARN message is tolerated; its oi() value becomes the Message output.
				bool flag10 = Compare.sm(rc.oM(), "WARN");
				if (!flag10)
				{
					throw rc;
				}
				key2 = rc.oi();
			}
			else if (this.error != null)
			{
				throw this.error;
			}
			// The output is one row with Success set to true and Message holding any warning.
			context.gT().XT("*");
			ParameterMap columns = new ParameterMap();
			columns.F("success", 0);
			columns.F("message", 1);
			context.gT().Xq(columns);
			context.gT().aC("Success", "true");
			context.gT().aC("Message", key2);
			context.gq();
		}

		public void ApplyEditLink(OAuthContext context)
		{
			bool flag = Compare.yO(this.editLink);
			if (flag)
			{
				this.editLink = context.gT().XD("edit");
			}
		}

		public void OnComplete(int resultcode, byte[] buffer, ConnectorException ex)
		{
			this.error = ex;
		}

		public void OnMessage(string key)
		{
		}

		public string GetDisplayName()
		{
			string result = null;
			return result;
		}

		private ConnectorException error;

		private string editLink;

		private static readonly string IgnoreKey = "other:ignore";
	}
}
