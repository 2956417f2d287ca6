/*
 * Fetches one DynamoDB item with a GetItem call. Execute builds a JSON body with the table name
 * and one Key entry per entry of b, then sends it through DynamoDbHelper's request setup. The
 * response's /json/Item is routed to the name "itemaggregate" with this object as result handler.
 * ParseTableDescription copies that value into aggregate, which HasAggregate and GetAggregate then
 * report.
 */
namespace QueryEngine
{
	class ItemLoader : IFrameSender
	{
		private string aggregate = null;

		public bool HasAggregate()
		{
			bool a = !StringUtil.wF(aggregate);
			
			return a;
		}

		public string GetAggregate()
		{
			string a = aggregate;
			
			return a;
		}

		public void Execute(IDocumentEditor a, ConnectionContext3 b)
		{
			string d = ((CommandParameter) a.Gi("query")).U().A();
			ColumnMetadataCollection f = DbUtilities.GetTableByName((DataConnection) a.Gi("connection"), d);

			ExpressionBuilder g = new ExpressionBuilder();
			g.M(false);
			// d serves both as the table looked up for key types and as TableName in the body.
			g.Y("$json.TableName", d, AttributeValueType.V);

			KeyEnumerator h = b.e();

			while (h.NN())
			{
				string i = (string) h.NP();
				string k = (string) b.U(i);

				string m = f.GetProperty(i, "other:dynamodatatype");

				// Each key path carries the type from "other:dynamodatatype", so key id of type S
				// with value 7 lands at $json.Key.id.S.
				g.Y("$json.Key." + i + "." + m, k, AttributeValueType.V);
			}

			HttpRequest n = DynamoDbHelper.CreateErrorHandler((DataConnection) a.Gi("connection"));
			n.Vs(DynamoDbHelper.ResolveEndpoint((DataConnection) a.Gi("connection")));
			// g.ToString() is passed here and again as the payload, so the body must be complete
			// before both calls.
			DynamoDbHelper.SignRequest(n, (DataConnection) a.Gi("connection"), "post", g.ToString(), "GetItem");
			
			JsonNodeFilter o = new JsonNodeFilter(a);
			o.SetPath("/json");

			ConnectionContext3 p = new ConnectionContext3();
			p.R("/json/Item", "itemaggregate");
			o.SetElementMap(p);
			
			o.SetResultHandler(this);

			HttpRequestExecutor q = new HttpRequestExecutor(n, o);
			q.SetPayload(g.ToString());
			q.SendRequest("POST");
		}

		public void ParseTableDescription(IDocumentEditor a)
		{
			aggregate = a.NE().Gq("itemaggregate");
		}
	}
}
