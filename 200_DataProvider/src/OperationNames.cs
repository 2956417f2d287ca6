/*
 * Defines the WebHDFS operations as an enum and maps each one to the text used as the "op" query
 * value. RequestParameters.AddParameters calls ToOperationName to fill that parameter. The
 * operation classes pass enum members to RequestParameters.LoadFrom and to the SimpleGetOperation
 * constructor to choose which call they make.
 */
using System.Xml.Serialization;
using System.Security.Cryptography;

namespace DataProvider
{
    internal class OperationNames
    {
        /// <summary>
        /// Each named member maps to its own name in upper case. Any other value maps to an empty
        /// string, for example a number cast to the enum that has no member, such as
        /// (WebHdfsOperation)3. The order of the cases does not matter, because every case only
        /// assigns name.
        /// </summary>
        public static string ToOperationName(OperationNames.WebHdfsOperation op)
        {
            string name;
            switch (op)
            {
            case WebHdfsOperation.OPEN:
                name = "OPEN";
                break;
            case WebHdfsOperation.GETFILESTATUS:
                name = "GETFILESTATUS";
                break;
            case WebHdfsOperation.LISTSTATUS:
                name = "LISTSTATUS";
                break;
            case WebHdfsOperation.GETHOMEDIRECTORY:
                name = "GETHOMEDIRECTORY";
                break;
            case WebHdfsOperation.GETTRASHROOT:
                name = "GETTRASHROOT";
                break;
            case WebHdfsOperation.GETFILECHECKSUM:
                name = "GETFILECHECKSUM";
                break;
            case WebHdfsOperation.GETCONTENTSUMMARY:
                name = "GETCONTENTSUMMARY";
                break;
            case WebHdfsOperation.CONCAT:
                name = "CONCAT";
                break;
            case WebHdfsOperation.TRUNCATE:
                name = "TRUNCATE";
                break;
            case WebHdfsOperation.APPEND:
                name = "APPEND";
                break;
            case WebHdfsOperation.CREATE:
                name = "CREATE";
                break;
            case WebHdfsOperation.SETPERMISSION:
                name = "SETPERMISSION";
                break;
            case WebHdfsOperation.SETOWNER:
                name = "SETOWNER";
                break;
            case WebHdfsOperation.RENAME:
                name = "RENAME";
                break;
            case WebHdfsOperation.MKDIRS:
                name = "MKDIRS";
                break;
            case WebHdfsOperation.CREATESYMLINK:
                name = "CREATESYMLINK";
                break;
            case WebHdfsOperation.CREATESNAPSHOT:
                name = "CREATESNAPSHOT";
                break;
            case WebHdfsOperation.RENAMESNAPSHOT:
                name = "RENAMESNAPSHOT";
                break;
            case WebHdfsOperation.DELETESNAPSHOT:
                name = "DELETESNAPSHOT";
                break;
            case WebHdfsOperation.DELETE:
                name = "DELETE";
                break;
            default:
                name = "";
                break;
            }
            return name;
        }

        public OperationNames()
        {
        }

        /// <summary>
        /// The values leave gaps: 3, 7, 9 to 15, 20, 23 to 25, 28 to 30 and 34 are absent. Casting
        /// an arbitrary integer can therefore give a value that ToOperationName turns into an empty
        /// string. New members need a matching case, or they will map to "" as well.
        /// </summary>
        public enum WebHdfsOperation
        {
            OPEN = 0,
            GETFILESTATUS = 1,
            LISTSTATUS = 2,
            GETCONTENTSUMMARY = 4,
            GETFILECHECKSUM = 5,
            GETHOMEDIRECTORY = 6,
            GETTRASHROOT = 8,
            CREATE = 16,
            MKDIRS = 17,
            CREATESYMLINK = 18,
            RENAME = 19,
            SETOWNER = 21,
            SETPERMISSION = 22,
            CREATESNAPSHOT = 26,
            RENAMESNAPSHOT = 27,
            APPEND = 31,
            CONCAT = 32,
            TRUNCATE = 33,
            DELETE = 35,
            DELETESNAPSHOT = 36
        }
  }
}
