using System;
using System.Text;

namespace QueryEngine {
	 /// <summary>
	 /// Reads a DescribeTable response into per-attribute type and index lists, the table's key
	 /// attribute names and the item count.
	 /// </summary>
	 class TableDescriber : IFrameSender {
		private SyncHashtable<String, JsonColumnList<String>> attributeIndexes = new SyncHashtable<String, JsonColumnList<String>>();
		private SyncHashtable<String, String> keyAttributes = new SyncHashtable<String, String>();
		private int itemCount = 0;

		public SyncHashtable<String, JsonColumnList<String>> GetIndexesByAttribute() {
			return attributeIndexes;
		}

		public SyncHashtable<String, String> GetKeyAttributes() {
			return keyAttributes;
		}

		public int GetItemCount() {
			return itemCount;
		}

		public void DescribeTable(QueryContext context, String tableName){
			ExpressionBuilder body = new ExpressionBuilder();
			body.SetValue("/json/TableName", tableName, TypeMap<TypeKind>.StringType);
			HttpRequest request = DynamoDbHelper.CreateErrorHandler(context.GetConnection());
			request.SetUrl(DynamoDbHelper.ResolveEndpoint(context.GetConnection()));
			DynamoDbHelper.SignRequest(request, context.GetConnection(), "post", body.ToString(), "DescribeTable");
			JsonPathMapper mapper = new JsonPathMapper(context.GetExecutionContext());
			mapper.SetPath("/json/Table");
			mapper.SetResultHandler(this);
			HttpRequestExecutor executor = new HttpRequestExecutor(request, mapper);
			executor.SetPayload(body.ToString());
			executor.SendRequest("POST");
		}

		public void ParseTableDescription(IDocumentEditor editor) {
			IDocumentNode node = editor.GetCurrentNode();

			// Attribute definitions are flattened as numbered keys; the first empty name ends the
			// list, so a gap in numbering hides every later attribute.
			for (int i = 0; ; i++) {
				String nameKey = "AttributeDefinitions." + i + ".AttributeName";
				String typeKey = "AttributeDefinitions." + i + ".AttributeType";

				if (StringUtil.IsEmpty(node.GetString(nameKey))) {
					break;
				}

				// Slot 0 holds the attribute type; slot 1 is filled later with a comma-separated
				// list of index names.
				JsonColumnList<String> entry = new JsonColumnList<String>();
				entry.Add(node.GetString(typeKey));

				this.attributeIndexes.Put(node.GetString(nameKey), entry);
			}

			// Key schema and indexes are read after the definitions, because index names are
			// attached only to attributes already registered above.
			this.ReadKeySchema(node);
			this.ReadSecondaryIndexes(node, "Global");
			this.ReadSecondaryIndexes(node, "Local");
			// A missing or non-numeric ItemCount gives 0.
			this.itemCount = StringUtil.ToInt(node.GetString("ItemCount"), 0);
		}

		private void ReadSecondaryIndexes(IDocumentNode node, String prefix) {
			for(int i = 0; ; i++) {
				String indexName = node.GetString(prefix + ("SecondaryIndexes." + i + ".IndexName"));
				if (StringUtil.IsEmpty(indexName)) {
					break;
				}
				
				for(int j = 0; ; j++) {
					String attributeName = node.GetString(prefix + ("SecondaryIndexes." + i + ".KeySchema." + j + ".AttributeName"));

					if (StringUtil.IsEmpty(attributeName)) {
						break;
					}

					// Index key attributes with no attribute definition are skipped rather than
					// added.
					if (this.attributeIndexes.ContainsKey(attributeName)) { 
						JsonColumnList<String> entry = this.attributeIndexes.Get(attributeName);
						if (entry.GetCount() > 1) {
							// A second index on the same attribute is appended, e.g. "ByDate" then
							// "ByUser" gives "ByDate,ByUser".
							entry[1] = entry[1] + "," + indexName;
						} else {
							entry.SetAt(1, indexName);
						}
					}
				}
			}
		}

		private void ReadKeySchema(IDocumentNode node) {
			for(int i = 0; ; i++) {
				String key = "KeySchema." + i + ".AttributeName";
				if (StringUtil.IsEmpty(node.GetString(key))) {
					break;
				} else {
					// Only the names matter; the empty value marks membership.
					this.keyAttributes.Put(node.GetString(key), "");
				}
			}
		}
	}
}
