/*
 * Pushes an entry holding a state, major and minor value onto the parser's 100-slot array E,
 * calling Sf with the minor value once it is full.
 */
using System.Windows.Forms;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;
using System.Security.Permissions;
using System.IO.Compression;
using System.Web;
using System.Web.Security;

namespace jalvaria {
internal partial class KVe {
private static void So(KVe.Ip parser,int  state,int  major,KVe.Ie minor)
{
KVe.It entry=new KVe.It();
parser.w++;
// The index is bumped first, so slot 99 is the last one filled; at 100 nothing is stored.
bool hasRoom=parser.w < 100;
if(!hasRoom)
{ Sf(parser,minor); } else { parser.E[parser.w]=entry;entry.h=state;entry.Q=major;entry.r=minor; } 
}
}
}
