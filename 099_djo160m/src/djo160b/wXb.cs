/*
 * Pushes a record of state, position and value onto the parser's array r, advancing the index E
 * before storing the record there.
 */
using System.Security.Cryptography;
using System.Net.Security;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Data.Odbc;
using System.Data.OleDb;
using System.Data.Sql;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Data.Common;

namespace djo160b {
    internal partial class wXb {

        private static void PushStackEntry(dk parser, int state, int position, dy value) {
            dL entry = new dL();
            // E is advanced before the capacity check, so it grows even when the record is not
            // stored.
            parser.E++;
            bool hasRoom = (parser.E < 100);
            // Once E reaches 100, no record is stored and the value is passed to AA.
            if ((hasRoom == false)) {
                AA(parser, value);
            } else {
                parser.r[parser.E] = entry;
                entry.X = state;
                entry.D = position;
                entry.O = value;
            }
        }
    }
}
