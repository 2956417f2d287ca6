/*
 * Pushes an entry holding a state, value and token onto a stack capped at 100 slots, and calls Wk
 * instead when the stack is full.
 */
using System.Management;
using System.Security.Permissions;
using System.Security.Principal;
using System.Security.Cryptography;
using Microsoft.Win32;
using System.Web;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace dgp150Y {
	internal partial class RlJ {

        private static void uk(RlJ.MX stack, int state, int value, RlJ.MA token) {
            RlJ.Mq entry = new RlJ.Mq();
            // The count rises before the check, so it stays raised when Wk runs; for example, f of
            // 98 stores at slot 99, but f of 99 becomes 100 and stores nothing.
            stack.f++;
            bool hasRoom = stack.f < 100;
            if (!hasRoom) {
                Wk(stack, token);
            }
            else {
                stack.s[stack.f] = entry;
                entry.f = state;
                entry.M = value;
                entry.s = token;
            }
        }
	}
}
