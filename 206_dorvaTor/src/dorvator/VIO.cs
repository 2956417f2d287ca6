using System.Data.Common;
using System.Data.Odbc;

namespace dorvator
{
    internal partial class VIO
    {
        private static void FX(VIO.Ej stack, int state, int symbol, VIO.ED value)
        {
            VIO.Er entry = new VIO.Er();
            stack.W++;
            // W is bumped before the check, so slots 1..99 are filled; reaching 100 goes to TX
            // with the depth left incremented.
            bool hasRoom = stack.W < 100;
            if (!hasRoom)
            {
                TX(stack, value);
            }
            else
            {
                // The entry is stored before its fields are set; the array holds the same object,
                // so later assignments still land.
                stack.T[stack.W] = entry;
                entry.x = state;
                entry.C = symbol;
                entry.i = value;
            }
        }
    }
}
