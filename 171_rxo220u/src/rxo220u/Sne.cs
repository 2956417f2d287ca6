namespace rxo220u {

	/// <summary>
	/// Operation codes and their query names as sent in the "op" parameter.
	/// </summary>
	internal class Sne {						 

		/// <summary>
		/// Values are explicit and not in declaration order; OPEN, GETFILESTATUS and LISTSTATUS are
		/// 0 to 2.
		/// </summary>
		public enum Pk {				 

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
		/// Returns the op name for an operation; an unlisted value gives an empty string, and SnO.h
		/// then drops the op parameter.
		/// </summary>
		public static string h(Pk operation) {
			Pk value=operation;
			string name;
			switch(value) {
				case Pk.OPEN:
					name="OPEN";
					break;
				case Pk.GETFILESTATUS:
					name="GETFILESTATUS";
					break;
				case Pk.LISTSTATUS:
					name="LISTSTATUS";
					break;
				case Pk.GETHOMEDIRECTORY:
					name="GETHOMEDIRECTORY";
					break;
				case Pk.GETTRASHROOT:
					name="GETTRASHROOT";
					break;
				case Pk.GETFILECHECKSUM:
					name="GETFILECHECKSUM";
					break;
				case Pk.GETCONTENTSUMMARY:
					name="GETCONTENTSUMMARY";
					break;
				case Pk.CONCAT:
					name="CONCAT";
					break;
				case Pk.TRUNCATE:
					name="TRUNCATE";
					break;
				case Pk.APPEND:
					name="APPEND";
					break;
				case Pk.CREATE:
					name="CREATE";
					break;
				case Pk.SETPERMISSION:
					name="SETPERMISSION";
					break;
				case Pk.SETOWNER:
					name="SETOWNER";
					break;
				case Pk.RENAME:
					name="RENAME";
					break;
				case Pk.MKDIRS:
					name="MKDIRS";
					break;
				case Pk.CREATESYMLINK:
					name="CREATESYMLINK";
					break;
				case Pk.CREATESNAPSHOT:
					name="CREATESNAPSHOT";
					break;
				case Pk.RENAMESNAPSHOT:
					name="RENAMESNAPSHOT";
					break;
				case Pk.DELETESNAPSHOT:
					name="DELETESNAPSHOT";
					break;
				case Pk.DELETE:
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
