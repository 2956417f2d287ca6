using System;

namespace QueryEngine {
	 /// <summary>
	 /// Creates a table from input fields: a partition key, an optional sort key and the billing
	 /// mode.
	 /// </summary>
	 class CreateTableHandler : IOperation {
		public void CreateTable(DataConnection connection, CommandParameter query, QueryContext context){
			IDocumentEditor editor = context.GetExecutionContext();
			IDocumentNode input = editor.GetInputNode();
			String tableName = input.GetString("TableName");
			String partitionKeyName = input.GetString("PartitionKeyName");
			String partitionKeyType = input.GetString("PartitionKeyType");
			String sortKeyName = input.GetString("SortKeyName");
			String sortKeyType = input.GetString("SortKeyType");
			String billingMode = input.GetString("BillingMode");
			String readCapacity = input.GetString("ReadCapacityUnits");
			String writeCapacity = input.GetString("WriteCapacityUnits");
			
			ExpressionBuilder body = new ExpressionBuilder();
			body.SetValue("/json/AttributeDefinitions[0]/AttributeName", partitionKeyName, TypeMap<TypeKind>.StringType);
			body.SetValue("/json/AttributeDefinitions[0]/AttributeType", partitionKeyType, TypeMap<TypeKind>.StringType);
			// The sort key is added only when both its name and type are given, both here and in
			// the key schema.
			if (!StringUtil.IsEmpty(sortKeyName) && !StringUtil.IsEmpty(sortKeyType)) {
				body.SetValue("/json/AttributeDefinitions[1]/AttributeName", sortKeyName, TypeMap<TypeKind>.StringType);
				body.SetValue("/json/AttributeDefinitions[1]/AttributeType", sortKeyType, TypeMap<TypeKind>.StringType);
			}

			body.SetValue("/json/BillingMode", billingMode, TypeMap<TypeKind>.StringType);

            // The partition key is always the HASH key, and a sort key the RANGE key.
            body.SetValue("/json/KeySchema[0]/AttributeName", partitionKeyName, TypeMap<TypeKind>.StringType);
			body.SetValue("/json/KeySchema[0]/KeyType", "HASH", TypeMap<TypeKind>.StringType);
			if (!StringUtil.IsEmpty(sortKeyName) && !StringUtil.IsEmpty(sortKeyType)) {
				body.SetValue("/json/KeySchema[1]/AttributeName", sortKeyName, TypeMap<TypeKind>.StringType);
				body.SetValue("/json/KeySchema[1]/KeyType", "RANGE", TypeMap<TypeKind>.StringType);
			}

			// Capacity units are sent only in provisioned mode and are typed as numbers.
			if (StringUtil.EqualsIgnoreCase("PROVISIONED", billingMode)) {
				body.SetValue("/json/ProvisionedThroughput/ReadCapacityUnits", readCapacity, TypeMap<TypeKind>.NumberType);
				body.SetValue("/json/ProvisionedThroughput/WriteCapacityUnits", writeCapacity, TypeMap<TypeKind>.NumberType);
			}

			body.SetValue("/json/TableName", tableName, TypeMap<TypeKind>.StringType);

			HttpRequest request = DynamoDbHelper.CreateErrorHandler(context.GetConnection());
			request.SetUrl(DynamoDbHelper.ResolveEndpoint(context.GetConnection()));
			DynamoDbHelper.SignRequest(request, connection, "post", body.ToString(), "CreateTable");

			// No response handler is given; success is reported once the post returns.
			HttpRequestExecutor executor = new HttpRequestExecutor(request, null);
			executor.SetPayload(body.ToString());
			executor.Post();

			// Clears existing output values so that only Success is written.
			editor.GetCurrentNode().Remove("*");
			editor.SetValue("Success", "true");
			editor.WriteRow();
		}
	}
}
