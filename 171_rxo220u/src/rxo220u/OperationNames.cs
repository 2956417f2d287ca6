/*
 * Maps each WebHDFS operation kind to the text sent as the op query value. SnO.q calls h with the
 * operation that SnO.d stored, so every request class here gets its op parameter from this one
 * switch.
 */
namespace rxo220u {

	internal class OperationNames {						 

		/// <summary>
		/// The URL uses only the names that h returns. The numbers must stay distinct, because two
		/// members with the same value would give h duplicate case labels and it would no longer
		/// compile.
		/// </summary>
		public enum WebHdfsOperation {				 

			OPEN,
			GETFILESTATUS,
			LISTSTATUS,
			GETHOMEDIRECTORY = 6,
			GETTRASHROOT = 8,
			GETFILECHECKSUM = 5,
			GETCONTENTSUMMARY = 4,
			CONCAT = 32,
			TRUNCATE = 33,
			APPEND = 31,
			CREATE = 16,
			SETPERMISSION = 22,
			SETOWNER = 21,
			RENAME = 19,
			MKDIRS = 17,
			CREATESYMLINK = 18,
			CREATESNAPSHOT = 26,
			RENAMESNAPSHOT = 27,
			DELETESNAPSHOT = 36,
			DELETE = 35
		}

		/// <summary>
		/// Returns the member's identifier as text, e.g. TRUNCATE gives "TRUNCATE". A value outside
		/// the enum, such as (WebHdfsOperation)3, falls to default and gives an empty string.
		/// </summary>
		public static string h(WebHdfsOperation operation) {
			WebHdfsOperation value=operation;
			string name;
			switch(value) {
				case WebHdfsOperation.OPEN:
					name="OPEN";
					break;
				case WebHdfsOperation.GETFILESTATUS:
					name="GETFILESTATUS";
					break;
				case WebHdfsOperation.LISTSTATUS:
					name="LISTSTATUS";
					break;
				case WebHdfsOperation.GETHOMEDIRECTORY:
					name="GETHOMEDIRECTORY";
					break;
				case WebHdfsOperation.GETTRASHROOT:
					name="GETTRASHROOT";
					break;
				case WebHdfsOperation.GETFILECHECKSUM:
					name="GETFILECHECKSUM";
					break;
				case WebHdfsOperation.GETCONTENTSUMMARY:
					name="GETCONTENTSUMMARY";
					break;
				case WebHdfsOperation.CONCAT:
					name="CONCAT";
					break;
				case WebHdfsOperation.TRUNCATE:
					name="TRUNCATE";
					break;
				case WebHdfsOperation.APPEND:
					name="APPEND";
					break;
				case WebHdfsOperation.CREATE:
					name="CREATE";
					break;
				case WebHdfsOperation.SETPERMISSION:
					name="SETPERMISSION";
					break;
				case WebHdfsOperation.SETOWNER:
					name="SETOWNER";
					break;
				case WebHdfsOperation.RENAME:
					name="RENAME";
					break;
				case WebHdfsOperation.MKDIRS:
					name="MKDIRS";
					break;
				case WebHdfsOperation.CREATESYMLINK:
					name="CREATESYMLINK";
					break;
				case WebHdfsOperation.CREATESNAPSHOT:
					name="CREATESNAPSHOT";
					break;
				case WebHdfsOperation.RENAMESNAPSHOT:
					name="RENAMESNAPSHOT";
					break;
				case WebHdfsOperation.DELETESNAPSHOT:
					name="DELETESNAPSHOT";
					break;
				case WebHdfsOperation.DELETE:
					name="DELETE";
					break;
			default:
				name="";
				break;
			}
			return name;
		}
	}
}
