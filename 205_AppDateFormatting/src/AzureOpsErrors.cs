/*
 * Holds the fixed message texts for Azure table errors and builds OperationException objects from
 * them through ErrorFactory. The constructor fills an ordered map whose keys are the same strings
 * callers pass to CreateError. TranslateMessage swaps in the stored text only for the category
 * equal to ErrorFactory.N. CreateError always passes the shared Instance to ErrorFactory.b, so
 * every error raised this way uses this one table.
 */
using System;
using App.DateFormatting;

namespace App.DateFormatting

{
	internal class AzureOpsErrors : ErrorBase
	{
		protected internal AzureOpsErrors()
		{
			// Each key is the exact text callers pass. A key that is not listed here makes the
			// lookup in TranslateMessage return null, and the message then passes through
			// unchanged.
			this.messages = new OrderedMap<string, string>();
			this.messages.x("String data type {0} is invalid.", "String data type {0} is invalid.");
			this.messages.x("Int data type {0} is invalid.", "Int data type {0} is invalid.");
			this.messages.x("The table name must be specified.", "The table name must be specified.");
			this.messages.x("AccessKey and Account must be specified.", "AccessKey and Account must be specified.");
			this.messages.x("The partition key must be specified.", "The partition key must be specified.");
			this.messages.x("The row key must be specified.", "The row key must be specified.");
			this.messages.x("The property count doesn't match.", "The property count doesn't match.");
			this.messages.x("The date type and value are required when adding this property.", "The date type and value are required when adding this property.");
			// This is the only entry whose text differs from its key: the text ends with a period
			// that the key lacks.
			this.messages.x("Schema is null", "Schema is null.");
			this.messages.x("The function {0} has too many inputs. A maximum of {1} inputs can be entered.", "The function {0} has too many inputs. A maximum of {1} inputs can be entered.");
			this.messages.x("The function {0} is not a recognized OData function.", "The function {0} is not a recognized OData function.");
			this.messages.x("The date value could not be parsed for parameter {0}", "The date value could not be parsed for parameter {0}");
			this.messages.x("The Account connection property must be set to the storage account name from Azure.", "The Account connection property must be set to the storage account name from Azure.");
			this.messages.x("Both a PartitionKey and RowKey must be set to insert a new record into the table.", "Both a PartitionKey and RowKey must be set to insert a new record into the table.");
			this.messages.x("Both a PartitionKey and RowKey must be set to update a new record into the table.", "Both a PartitionKey and RowKey must be set to update a new record into the table.");
			this.messages.x("Both a PartitionKey and RowKey must be set to delete a new record into the table.", "Both a PartitionKey and RowKey must be set to delete a new record into the table.");
			this.messages.x("Unsupported operation: {0}.", "Unsupported operation: {0}.");
			this.messages.x("Property name, type, and value counts do not match.", "Property name, type, and value counts do not match.");
			this.messages.x("Failed parsing inputs.", "Failed parsing inputs.");
			this.messages.x("RowScanDepth must be greater than 0", "RowScanDepth must be greater than 0");
			this.messages.x("Connection failed: {0}", "Connection failed: {0}");
		}

		/// <summary>
		/// Field initializers run before the constructor body, so this null is replaced by the map
		/// the constructor creates.
		/// </summary>
		private OrderedMap<string, string> messages = null;

		/// <summary>
		/// The category must not be null, because Equals is called on it. Any other category, or a
		/// message with no stored entry, returns the message exactly as given.
		/// </summary>
		public string TranslateMessage(string category, string message)
		{
			String result = message;
			if (category.Equals(ErrorFactory.N)) {
				string fileMsg = this.messages.G(message);
				if (fileMsg != null) {
					result = fileMsg;
				}
			}

			String translated = result;
			return translated;
		}

		/// <summary>
		/// Callers throw the returned exception themselves, for example "throw
		/// AzureOpsErrors.CreateError(...)". The args array is passed along untouched, so it may be
		/// empty.
		/// </summary>
		public static OperationException CreateError(string operation, string message, params object[] args)
		{
			OperationException error = ErrorFactory.b(Instance, operation, message, args);
			return error;
		}

		/// <summary>
		/// There is one shared instance, created during type initialization, so it is set before
		/// CreateError first reads it.
		/// </summary>
		public static AzureOpsErrors Instance = new AzureOpsErrors();
	}
}
