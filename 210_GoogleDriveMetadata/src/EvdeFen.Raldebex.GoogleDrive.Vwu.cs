/*
 * Holds a table's schema and name plus its first and last change-set transaction IDs.
 */
using Microsoft.VisualBasic.CompilerServices;
using System.Data.Common;

namespace GoogleDrive.Metadata
{
    internal class CdcSlotInfo {
        public string Schema;
        public string TableName;
        public string FirstXid;
        public string LastXid;
        public CdcSlotInfo() {
        }
    }
}
