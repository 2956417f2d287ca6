/*
 * Maps each operation of the nested enum to the upper-case op name that WebHDFS expects in the
 * query string. WMO.g stores the chosen member, and WMO.I passes it through s to add the "op"
 * parameter before any other parameter. For example, the truncate handler's call ends with
 * op=TRUNCATE first, followed by NewLength and user.name.
 */
using EvdeFen;

using System;
using System.Data.Common;
using System.Data.SqlTypes;

using rmz715.rO159;

namespace rxo200P
{
    /// <summary>
    ///  Stores all HDFS operations.
    /// </summary>
    internal class WMW
    {
        /// <summary>
        /// Convert enum to string.
        /// </summary>
        /// <param name="op">Operation type.</param>
        /// <returns>Returns string of operation type.</returns>
        /// <exception cref="HB">Returns failed at the end of the method.</exception>
        public static string s(WMW.dh op)
        {
            string opName;
            // The switch matches by enum member, not by number, so changing an enum value does not
            // change the name returned; GetContentSummary (4) still yields GETCONTENTSUMMARY.
            switch (op)
            {
                case WMW.dh.Open:
                    opName = "OPEN";
                    break;
                case WMW.dh.GetFileStatus:
                    opName = "GETFILESTATUS";
                    break;
                case WMW.dh.ListStatus:
                    opName = "LISTSTATUS";
                    break;
                case WMW.dh.GetHomeDirectory:
                    opName = "GETHOMEDIRECTORY";
                    break;
                case WMW.dh.GetTrashRoot:
                    opName = "GETTRASHROOT";
                    break;
                case WMW.dh.GetFileChecksum:
                    opName = "GETFILECHECKSUM";
                    break;
                case WMW.dh.GetContentSummary:
                    opName = "GETCONTENTSUMMARY";
                    break;
                case WMW.dh.Concat:
                    opName = "CONCAT";
                    break;
                case WMW.dh.Truncate:
                    opName = "TRUNCATE";
                    break;
                case WMW.dh.Append:
                    opName = "APPEND";
                    break;
                case WMW.dh.Create:
                    opName = "CREATE";
                    break;
                case WMW.dh.SetPermission:
                    opName = "SETPERMISSION";
                    break;
                case WMW.dh.SetOwner:
                    opName = "SETOWNER";
                    break;
                case WMW.dh.Rename:
                    opName = "RENAME";
                    break;
                case WMW.dh.MkDirs:
                    opName = "MKDIRS";
                    break;
                case WMW.dh.CreateSymlink:
                    opName = "CREATESYMLINK";
                    break;
                case WMW.dh.CreateSnapshot:
                    opName = "CREATESNAPSHOT";
                    break;
                case WMW.dh.RenameSnapshot:
                    opName = "RENAMESNAPSHOT";
                    break;
                case WMW.dh.DeleteSnapshot:
                    opName = "DELETESNAPSHOT";
                    break;
                case WMW.dh.Delete:
                    opName = "DELETE";
                    break;
                // Every named member of dh has a case above, so only a cast of an unlisted number,
                // such as (dh)3, reaches this empty result.
                default:
                    opName = "";
                    break;
            }
            return opName;
        }

        /// <summary>
        /// All webhdfs operations.
        /// </summary>
        internal enum dh
        {
            /// <summary>
            /// The explicit values leave gaps, such as 3, 7 and 9 to 15. Any member added here also
            /// needs a case in s, or s returns the empty default for it.
            /// </summary>
            Open = 0,
            GetFileStatus = 1,
            ListStatus = 2,
            GetContentSummary = 4,
            GetFileChecksum = 5,
            GetHomeDirectory = 6,
            GetTrashRoot = 8,
            Create = 16,
            MkDirs = 17,
            CreateSymlink = 18,
            Rename = 19,
            SetOwner = 21,
            SetPermission = 22,
            CreateSnapshot = 26,
            RenameSnapshot = 27,
            Append = 31,
            Concat = 32,
            Truncate = 33,
            Delete = 35,
            DeleteSnapshot = 36
        }

    }

}
