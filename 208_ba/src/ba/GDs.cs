/*
 * Pushes a state, value and position onto the parser's stack E, passing overflow past index 99 to
 * Mh.
 */
using System.CodeDom;
using System.Data.Common;
using System.Runtime.Versioning;
using System.Management;
using System.Windows.Forms;
using System.Xml.Serialization;
namespace ba {
internal partial class GDs {
static void PushState(pv parser, int state, int value, aao position) {
pJ entry = new pJ();
// D is raised before the bound check, so it stays raised even on overflow.
parser.D++;
bool hasRoom = parser.D < 100;
if(!hasRoom) {
Mh(parser, position);
}else {
parser.E[parser.D] = entry;
entry.P = state;
entry.y = value;
entry.B = position;
}
}
}
}
