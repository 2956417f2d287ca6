/*
 * Creates a Salesforce custom object for a DDL table target, then adds its columns as custom
 * fields. Execute first sends a createMetadata request for the object. It then creates the first
 * ten field definitions in one create call and updates the profile with the field names. Any
 * further fields go to CustomFieldDdlOperation. If a field step throws ConfigurationError,
 * DeleteCustomObject removes the new object before the error is rethrown, and every metadata call
 * reuses requestOptions, overwriting its soapbody and method entries.
 */
using System;

namespace SalesforceConnector
{
	internal class CreateTableOperation : SalesforceCommand, IOperation, IQueryProgress
	{
		/// <summary>
		/// Full metadata name of the object: the lowercased table name plus "__c". It is kept so
		/// DeleteCustomObject can name the object after Execute has moved on.
		/// </summary>
		private String customObjectName;
		/// <summary>
		/// Saved at the start of Execute so DeleteCustomObject can run its request on the same
		/// context.
		/// </summary>
		private IExecutionContext executionContext;

		public void Execute(IExecutionContext context)
		{
			this.executionContext = context;

			Initialize(context);
			if (query.GetTargetKind() != DmlAction.Table) {
				throw ErrorMessages.CreateException("300", "Only Tables can be used as DDL targets.");
			}
			QueryTextBuilder builder = new QueryTextBuilder();
			EnumerableList<ICustomFieldDefinition> fields = queryBuilder.GetCustomFields();
			EnumerableList<ICustomFieldDefinition> remainingFields = new EnumerableList<ICustomFieldDefinition>();
			// Keeps the first ten definitions in fields and moves every later one, in order, to
			// remainingFields. With 13 definitions, the ones at indexes 10, 11 and 12 move, and
			// fields ends with 10.
			while (fields.Size() > 10) {
				ICustomFieldDefinition field = fields.Get(10);
				remainingFields.Add(fields.Get(10));
				fields.Remove(field);
			}
			String tableName = query.GetTarget().GetName().ToLower();
			// For a target named Invoice this yields invoice__c, while label and pluralLabel keep
			// the original casing as Invoice and Invoices.
			this.customObjectName = tableName + "__c";
			builder.Append("<createMetadata xmlns=\"http://soap.sforce.com/2006/04/metadata\">");
			builder.Append("<metadata xsi:type=\"CustomObject\">");
			builder.Append("<fullName>" + customObjectName + "</fullName>");
			builder.Append("<label>" + query.GetTarget().GetName() + "</label>");
			builder.Append("<pluralLabel>" + query.GetTarget().GetName() + "s</pluralLabel>");
			builder.Append("<deploymentStatus>Deployed</deploymentStatus>");
			builder.Append("<sharingModel>ReadWrite</sharingModel>");
			builder.Append("<enableActivities>true</enableActivities>");
			builder.Append("<nameField>");
			builder.Append("<fullName>" + customObjectName + "</fullName>");
			builder.Append("<label>Name</label>");
			builder.Append("<type>Text</type>");
			builder.Append("</nameField>");
			builder.Append("</metadata>");
			builder.Append("</createMetadata>");
			requestOptions.Set("soapbody", builder.ToString());
			requestOptions.Set("method", "create");
			context.Run(
				(IOperation) (new MetadataCommand()),
				requestOptions,
				(IQueryProgress) (this));
			// Runs only when at least one field is left in the first batch. The same fieldNames
			// list is handed to both XML builders.
			if (!(fields.Size() <= 0)) {
				ItemList<String> fieldNames = new ItemList<String>();
				String soapBody = BuildCreateMetadataXml(fields, customObjectName, fieldNames);
				requestOptions.Set("method", "create");
				requestOptions.Set("soapbody", soapBody);
				try {
					context.Run(
						(IOperation) (new MetadataCommand()),
						requestOptions,
						(IQueryProgress) (this));
				} catch (ConfigurationError ex) {
					DeleteCustomObject();
					throw ex;
				}
				soapBody = BuildUpdateProfileXml(fieldNames);
				requestOptions.Set("method", "update");
				requestOptions.Set("soapbody", soapBody);
				context.Run(
					(IOperation) (new MetadataCommand()),
					requestOptions,
					(IQueryProgress) (this));
			}
			if (!(remainingFields.Size() <= 0)) {
				FilteredQuery alterQuery = new FilteredQuery(null);
				QueryCondition condition = new QueryCondition(remainingFields, false, false);
				alterQuery.SetCondition(condition);
				// The alter query targets the bare table name when stripCustomSuffix is set,
				// otherwise the suffixed object name.
				if (stripCustomSuffix) {
					alterQuery.SetTarget(new EntityDefinition(tableName));
				} else {
					alterQuery.SetTarget(new EntityDefinition(customObjectName));
				}
				// The synthetic query is published under the "query" variable before
				// CustomFieldDdlOperation is invoked with the same requestOptions.
				context.SetVariable("query", new ExecutionResult(alterQuery));
				try {
					context.Invoke(new CustomFieldDdlOperation(), requestOptions);
				} catch (ConfigurationError ex) {
					DeleteCustomObject();
					throw ex;
				}
			}
		}

		private void DeleteCustomObject()
		{
			QueryTextBuilder builder = new QueryTextBuilder();
			builder.Append("<deleteMetadata xmlns=\"http://soap.sforce.com/2006/04/metadata\">");
			builder.Append("<type>CustomObject</type>");
			builder.Append("<fullName>" + customObjectName + "</fullName>");
			builder.Append("</deleteMetadata>");
			requestOptions.Set("soapbody", builder.ToString());
			requestOptions.Set("method", "create");
			executionContext.Run(
				(IOperation) (new MetadataCommand()),
				requestOptions,
				(IQueryProgress) (this));
		}

		public void ReceiveRecord(IOptionBag record)
		{
		}

		public String GetEndpointPath()
		{
			String path = "";

			return path;
		}
	}
}
