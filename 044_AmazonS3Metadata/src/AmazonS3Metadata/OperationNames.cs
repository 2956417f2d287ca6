/*
 * Maps each fT operation to the text sent as the op query parameter by
 * HdfsRequestBuilder.AddQueryParams. Each of the 20 listed cases returns its member's own name
 * spelled identically, so a new operation needs its own case here.
 */
namespace AmazonS3Metadata
{
	internal partial class OperationNames
	{
		public static string GetOperationName(OperationNames.fT operation)
		{
			switch (operation)
			{
			case OperationNames.fT.OPEN:
				return "OPEN";
			case OperationNames.fT.GETFILESTATUS:
				return "GETFILESTATUS";
			case OperationNames.fT.LISTSTATUS:
				return "LISTSTATUS";
			case OperationNames.fT.GETHOMEDIRECTORY:
				return "GETHOMEDIRECTORY";
			case OperationNames.fT.GETTRASHROOT:
				return "GETTRASHROOT";
			case OperationNames.fT.GETFILECHECKSUM:
				return "GETFILECHECKSUM";
			case OperationNames.fT.GETCONTENTSUMMARY:
				return "GETCONTENTSUMMARY";
			case OperationNames.fT.CONCAT:
				return "CONCAT";
			case OperationNames.fT.TRUNCATE:
				return "TRUNCATE";
			case OperationNames.fT.APPEND:
				return "APPEND";
			case OperationNames.fT.CREATE:
				return "CREATE";
			case OperationNames.fT.SETPERMISSION:
				return "SETPERMISSION";
			case OperationNames.fT.SETOWNER:
				return "SETOWNER";
			case OperationNames.fT.RENAME:
				return "RENAME";
			case OperationNames.fT.MKDIRS:
				return "MKDIRS";
			case OperationNames.fT.CREATESYMLINK:
				return "CREATESYMLINK";
			case OperationNames.fT.CREATESNAPSHOT:
				return "CREATESNAPSHOT";
			case OperationNames.fT.RENAMESNAPSHOT:
				return "RENAMESNAPSHOT";
			case OperationNames.fT.DELETESNAPSHOT:
				return "DELETESNAPSHOT";
			case OperationNames.fT.DELETE:
				return "DELETE";
			// Any fT member without a case lands here and yields an empty op value, which then
			// goes through JJ in AddQueryParam.
			default:
				return "";
			}
		}
	}
}
