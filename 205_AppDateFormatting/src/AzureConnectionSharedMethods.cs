/*
 * Fills the shared output attributes that each Azure table operation is run with, and maps simple
 * type names to Edm type names. InitializeContext stores the operation context, creates the
 * attribute set and logs it, then copies connection settings from the "_connection" attributes of
 * the "language.service" provider, throwing when the account or access key is empty. MapToEdmType
 * lower-cases its input, so "DATE" maps to "Edm.DateTime", and any name it does not know, such as
 * "decimal", becomes "Edm.String"; null or empty input is returned unchanged.
 */
using System;

namespace App.DateFormatting {
	internal class AzureConnectorBase {
		/// <summary>
		/// Must run before outputAttributes is used, because this is where it is created.
		/// </summary>
		protected internal void InitializeContext(OperationContext op) {
			host = op;
			outputAttributes = op.CreateAttributes();

			StringHelper.LogAttributes(op.GetLog(), outputAttributes, false);

			ConnectionAttributeCopier.CopyConnectionSettings(op, outputAttributes);
		}

		public static string MapToEdmType(string input) {
			string result;

			if(!StringHelper.IsNullOrEmpty(input)) {
				input = input.ToLower();

				if(input.Equals("double")) {
					input = "Edm.Double";
				} else if(input.Equals("boolean")) {
					input = "Edm.Boolean";
				} else if(input.Equals("datetime") || input.Equals("date")) {
					input = "Edm.DateTime";
				} else if(input.Equals("integer")) {
					input = "Edm.Int32";
				} else if(input.Equals("long")) {
					input = "Edm.Int64";
				} else {
					input = "Edm.String";
				}
			}
			
			result = input;
			return result;
		}

		/// <summary>
		/// Both fields stay null until InitializeContext has run.
		/// </summary>
		protected internal OperationContext host = null;
		protected internal RowData outputAttributes = null;
	}

	internal class ConnectionAttributeCopier {
		public static void CopyConnectionSettings(OperationContext op, RowData client) {
			ConnectionProvider client_properties = (ConnectionProvider)op.GetService("language.service");
			RowData requestProperties = client_properties.Get("_connection");

			if(!StringHelper.IsNullOrEmpty(requestProperties.GetAttr("account"))) {
				client.SetAttr("account", requestProperties.GetAttr("account"));
			} else {
				throw AzureOpsErrors.CreateError("Azure Connection", "The Account connection property must be set to the storage account name from Azure.", new object[0]);
			}

			if(!StringHelper.IsNullOrEmpty(requestProperties.GetAttr("accesskey"))) {
				client.SetAttr("accesskey", requestProperties.GetAttr("accesskey"));
			} else {
				throw AzureOpsErrors.CreateError("Azure Connection", "The Access Key connection property must be set to a storage access key from Azure.", new object[0]);
			}

			// Reached only after the account and access key checks pass, so it never runs when
			// either one is missing.
			StringHelper.CopyAttributes(client, requestProperties);

			if(!StringHelper.IsNullOrEmpty(requestProperties.GetAttr("RecordToFile"))) {
				client.SetAttr("recordtofile", requestProperties.GetAttr("RecordToFile"));
			}

			// Optional settings are written only when present, under lower-case attribute names.
			if(!StringHelper.IsNullOrEmpty(requestProperties.GetAttr("_userconnection"))) {
				client.SetAttr("connectionid", requestProperties.GetAttr("_userconnection"));
			}

			if(!StringHelper.IsNullOrEmpty(requestProperties.GetAttr("UseManagedSecurityAPI"))) {
				client.SetAttr("usemanagedsecurityapi", requestProperties.GetAttr("UseManagedSecurityAPI"));
			}
		}
	}}
