/*
 * Chooses the handler for a request. A missing "Url" connection property fails at once. With a
 * target, Select, Insert, Update and Upsert each map to their own handler. All other cases use the
 * lowercased "operationname" request value. Names that match nothing end in DataProviderException.
 */
using System;

namespace App.Buffers {
	internal class OperationFactory : nCZ {
		public GeneratorBase CreateOperation(IRequestContext connection, IRequestTarget target, RequestContext context) {
			if (StringHelper.Uh(connection.MM("Url"))) {
				throw new ConfigurationException("500", "Url is a required connection property.");
			}
			new RestPayloadBuilder().h();
			// A target whose query type is none of the four still falls through to the name-based
			// dispatch below.
			if (target != null) {
				QueryFilter operation = context.GetQuery().J();
				if (operation == QueryFilter.Select) {
					return new ErpIntegrationFinderHandler();
				}
				if (operation == QueryFilter.Insert) {
					return new DerivedItemInsertHandler();
				}
				if (operation == QueryFilter.Update) {
					return new ResourceItemPatchHandler();
				}
				if (operation == QueryFilter.Upsert) {
					return new AlternateResourceInsertHandler();
				}
			}

			IRowSource request = context.GetRequest();
			// A missing name becomes "", which matches nothing and ends in the exception at the
			// bottom.
			string operationName = StringHelper.sN(request.Hu("operationname"), "").ToLower();
			// The constraint types are handed to the connection before any handler is chosen, so
			// every named operation receives them.
			connection.n(request.Hu("constraintTypes"), operationName);
			if (operationName.Equals("listschemas")) {
				return new BaseSchemaRegistrar();
			}
			if (operationName.Equals("testconnection")) {
				return new RootMetadataGetHandler();
			}
			if (operationName.Equals("listtables")) {
				return new ModuleResourceProvider();
			}
			if (operationName.Equals("listcolumns")) {
				return new AccountCombinationsBuilder();
			}
			// These named actions, deleteattachment included, all go to ActionInvokeHandler. The
			// names are compared exactly after lowercasing.
			if (operationName.Equals("generatedistributionsforinvoice") || operationName.Equals("applycashadvance") || operationName.Equals("submitexpensereport")
				|| operationName.Equals("removecashadvance") || operationName.Equals("processworkflowaction") || operationName.Equals("reversedistributionsforinvoice")
				|| operationName.Equals("unapplyprepaymentforaninvoice") || operationName.Equals("applyprepaymentforaninvoice") || operationName.Equals("calculatetaxforinvoice")
				|| operationName.Equals("cancelinvoice") || operationName.Equals("cancelinvoiceline") || operationName.Equals("validateinvoice") || operationName.Equals("deleteattachment")) {
				return new ActionInvokeHandler();
			}
			if (operationName.Equals("upload") || operationName.Equals("updateattachment")) {
				return new AttachmentUploadHandler();
			}
			throw new DataProviderException("Could not execute operation.");
		}
	}
}
