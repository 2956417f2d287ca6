/*
 * Shared helpers for the Azure table operations. GetServerError turns the client's transferred
 * response body into a "code: message" string that callers append to exception text. LogRequest
 * and LogFailure write request and response lines to the file named by the logfile input, prefixed
 * with the connection id; nothing is written when logfile is empty, and a verbosity of 2 or of
 * more than 2 chooses the detail. Both logging methods swallow every exception, so the operation's
 * own error is still the one that gets thrown. The static XML fragments are the input descriptions
 * that each operation's Describe concatenates.
 */
using System;
using App.DateFormatting;

namespace App.DateFormatting

{
	internal class AzureOpsHelper
	{
		/// <summary>
		/// If the body has both /error/code/ and /error/message/ nodes, they give the result.
		/// Otherwise the whole body becomes the message under the code UNKNOWN_ERROR. For example,
		/// code ResourceNotFound with message "Not here" yields "ResourceNotFound: Not here".
		/// </summary>
		public static string GetServerError(AzureStorageClient client)
		{
			String message = "";
			String code = "";
			String data = client.s("TransferredData");
			if (!StringHelper.qT(data)) {
				try {
					XmlNavigator navigator = new XmlNavigator();
					navigator.j(true);
					navigator.qj(data);
					if (navigator.U("/error/code/") && navigator.U("/error/message/")) {
						navigator.l("/error/code/");
						code = navigator.i();
						navigator.l("/error/message/");
						message = StringHelper.qR(navigator.i());
					}
					else {
						code = "UNKNOWN_ERROR";
						message = data;
					}
				}
				catch (System.Exception) {
				}

				// This keeps the text on one line inside exception messages. For example, "a\r\nb"
				// first becomes "a\r b" and then "a b".
				message = message.Replace("\n", " ").Replace("\r", "");
			}

			// An empty message yields "" instead of a dangling "code: ", so callers can append the
			// result without checking it.
			String result = !StringHelper.qT(message) ? code + ": " + message : "";

			return result;
		}

		/// <summary>
		/// Called from the operations' catch blocks before they rethrow. At verbosity 2 it writes
		/// the query string and the exception text; above 2 it writes the full request and response
		/// instead. A verbosity of 1 writes nothing.
		/// </summary>
		public static void LogFailure(OperationContext ctx, AzureStorageClient client, System.Exception ex)
		{
			try {
				String logFile = ctx.PB("logfile");
				if (!StringHelper.qT(logFile)) {
					String prefix = "";

					if (!StringHelper.qT(ctx.PB("connectionid"))) {
						// The tab-separated tag starts every line with the connection, for example
						// "[Connection: 7]\t[Request]\t...".
						prefix = prefix + "[Connection: " + ctx.PB("connectionid") + "]\t";
					}

					int verbosity = StringHelper.G(ctx.PB("verbosity"), 1);
					if (verbosity == 2) {
						LogFileWriter.i(logFile).b(2, prefix + "[Request]\t" + client.s("QueryString"));
						LogFileWriter.i(logFile).b(1, prefix + "[Response]\tServer Error: " + StringHelper.GT(ex));
					}

					if (verbosity > 2) {
						LogFileWriter.i(logFile).b(3, prefix + "[Request]\t" + client.s("FullRequest"));
						LogFileWriter.i(logFile).b(1, prefix + "[Response]\t" + client.s("FullResponse"));
					}
				}
			}
			catch (System.Exception) {
			}
		}

		/// <summary>
		/// Called after a request succeeds, with the HTTP method the operation used. At verbosity 2
		/// the method is written before the query string and followed by the status line; above 2
		/// the full request and response are written.
		/// </summary>
		public static void LogRequest(OperationContext ctx, AzureStorageClient client, String method)
		{
			try {
				String logFile = ctx.PB("logfile");
				if (!StringHelper.qT(logFile)) {
					String prefix = "";
					if (!StringHelper.qT(ctx.PB("connectionid"))) {
						prefix = prefix + "[Connection: " + ctx.PB("connectionid") + "]\t";
					}
					int verbosity = StringHelper.G(ctx.PB("verbosity"), 1);
					if (verbosity == 2) {
						LogFileWriter.i(logFile).b(2, prefix + "[Request]\t" + method + " " + client.s("QueryString"));
						LogFileWriter.i(logFile).b(2, prefix + "[Response]\t" + client.s("StatusLine"));
					}

					if (verbosity > 2) {
						LogFileWriter.i(logFile).b(3, prefix + "[Request]\t" + client.s("FullRequest"));
						LogFileWriter.i(logFile).b(3, prefix + "[Response]\t" + client.s("FullResponse"));
					}
				}
			}
			catch (System.Exception) {
			}
		}

		public static String NamespaceDeclaration = "<ns prefix='az' name='http://www.melmetro.com/ns?AzureOps/v2/'/>";
		/// <summary>
		/// These account inputs are shared by every Azure table operation's Describe: timeout
		/// defaults to 30, and local takes FALSE or TRUE.
		/// </summary>
		public static String AccountInputs = "<input name='account' source='az_account' desc='The Windows Azure account name.' default='' req='true'/>" + "<input name='accesskey' source='az_accesskey' desc='The Windows Azure shared base64-encoded key.' default='' req='true'/>" + "<input name='timeout' desc='The timeout in seconds to provide to the server.' default='30' req='false'/>" + "<input name='local' desc='Indicates whether the local development storage is used.  By default, the operation uses the Azure storage service.' value='FALSE,TRUE' default=FALSE req='true'/>";
		public static String TableNameInput = "<input name='tablename' desc='The name of the table' default='' req='true'/>";
		public static String QueryInputs = "<input name='querystring' desc='Filters the returned results based on provided string properties' default='' req='true'/>" + "<input name='ismetdataquery' desc='Whether or not this query is a metadata query.'/>";
		public static String PartitionKeyInputs = "<input name='partitionKey' desc='The value of the partition key'/>" + "<input name='rowKey' desc='The value of the row key'/>";
		public static String NextKeyInputs = "<input name='nextPartitionKey' desc='The value of the next partition key when paging.'/>" + "<input name='nextRowKey' desc='The value of the next row key when paging.'/>";
		/// <summary>
		/// Names that end in # pair up by index. The i-th name, datatype and value describe one
		/// property in InsertEntityOperation and UpdateEntityOperation.
		/// </summary>
		public static String PropertyInputs = "<input name='propertyname#' desc='The name of the property.'/>" + "<input name='propertydatatype#' desc='The datatype of the property, acceptable values: Edm.Binary, Edm.Boolean, Edm.DateTime, Edm.Double, Edm.Guid, Edm.Int32, Edm.Int64, Edm.String.'/>" + "<input name='propertyvalue#' desc='The name of the property.'/>";
		public static String PropertyDeleteInputs = "<input name='propertydelete#' desc='The flag to delete this property, values: true, false.'/>";
	}
}
