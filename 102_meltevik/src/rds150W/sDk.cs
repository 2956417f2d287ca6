/*
 * Pushes a symbol, state and value onto the parser's stack, which has 100 slots, and passes the
 * value to QX when the stack overflows.
 */
using System.Windows.Forms;
using System.Timers;
using System.Web;
using rds150W;
using Microsoft;
namespace rds150W
{
    internal partial class sDk
    {
        private static void Fa(sDk.Jz parser, int symbol, int state, sDk.JV value)
        {
            sDk.Ja entry = new sDk.Ja();
            parser.v++;
            // v is raised before this check and stays raised when the push overflows, so a v of 99
            // becomes 100 and QX runs.
            bool hasRoom = parser.v < 100;
            if (!hasRoom)
            {
                QX(parser, value);
            }
            else
            {
                parser.P[parser.v] = entry;
                entry.A = symbol;
                entry.s = state;
                entry.J = value;
            }
        }
    }
}
