/*
 * Creates a Jira custom field by POSTing its name, type, searcher key and optional description to
 * the field endpoint, then reduces the returned field to id, key and name. Execute builds the URL,
 * builds a parser that calls back into this object, and sends the request. The parser treats the
 * whole "/json" response as one repeating element and passes it to HandleItem. HandleItem is the
 * only step that pushes an output row. For cloud instances the API version in the URL is raised
 * from 2 to 3 before "field/" is appended.
 */
using System;

using melmetro.jiraado.src.util;
using melmetro.odbcm.src.ie;
using melmetro.util.src;

namespace melmetro.jiraado.src.data
{
	internal class CreateCustomField : IProcedure, IItemHandler, IItemListHandler
	{
		public string GetDescription()
		{
			return null;
		}

		public void Execute(ProcedureContext context)
		{
			string url = context.GetInput("BaseApiUrl");
			// Example: a base URL of ".../rest/api/2/" becomes ".../rest/api/3/field/" on cloud
			// and ".../rest/api/2/field/" otherwise; both branches assume BaseApiUrl already ends
			// with a slash.
			if (Utils.ToBoolean(context.GetInput("IsCloudInstance"), false))
			{
				url = Utils.Replace(url, "api/2", "api/3") + "field/";
			}
			else
			{
				url += "field/";
			}

			// The parser must exist before the request runs, because it is what routes the
			// response to HandleItem.
			JIRAHttpClient client = new JIRAHttpClient(context, CreateParser(context));
			client.SetRequest(BuildRequestBody(context), url);
			client.ExecuteRequest("post");
		}

		public virtual void HandleItem(ProcedureContext context)
		{
			// The three values are read before the attributes are cleared, so they survive the
			// wipe of every other column and child element.
			string id = context.GetOutputItem().GetAttribute("id");
			string key = context.GetOutputItem().GetAttribute("key");
			string name = context.GetOutputItem().GetAttribute("name");
			context.GetOutputItem().GetAttributes().Clear();
			context.GetOutputItem().GetChildren().Clear();
			context.GetOutputItem().SetAttribute("id", id);
			context.GetOutputItem().SetAttribute("key", key);
			context.GetOutputItem().SetAttribute("name", name);
			context.Push();
		}

		public virtual void HandleItems(ItemCollection<DataItem> items)
		{
		}

		private string BuildRequestBody(ProcedureContext context)
		{
			DataItem input = context.GetInputItem();
			string name = input.GetAttribute("Name");
			string type = input.GetAttribute("Type");
			string searcherKey = input.GetAttribute("SearcherKey");

			JsonBuilder body = new JsonBuilder();
			body.Set("/json/name", name, JsonTypes<JsonKind>.String);
			body.Set("/json/type", type, JsonTypes<JsonKind>.String);
			// Description is sent only when non-empty, while name, type and searcherKey are always
			// set from the input.
			if (!Utils.IsNullOrEmpty(input.GetAttribute("Description")))
			{
				body.Set("/json/description", input.GetAttribute("Description"), JsonTypes<JsonKind>.String);
			}
			body.Set("/json/searcherKey", searcherKey, JsonTypes<JsonKind>.String);
			return body.ToString();
		}

		private JsonResultParser CreateParser(ProcedureContext context)
		{
			JsonResultParser parser = new JsonResultParser(context, false);
			// Registering "/json" as the repeat element makes the response root a single item,
			// which reaches HandleItem through the handler added next.
			parser.RepeatElements.Add("/json");
			parser.AddHandler(this);
			parser.Initialize();
			return parser;
		}
	}
}
