/*
 * Pushes a state, value and symbol entry onto a 100-slot stack, calling da instead when full.
 */
namespace rho230R {
    internal partial class VyF
    {
        private static void Mr(VyF.JyJ stack, int state, int value, VyF.JbZ symbol)
        {
            VyF.Jyg entry = new VyF.Jyg();
            stack.A++;
            // A is advanced before this check, so index 100 or above is never written into H.
            bool hasRoom = stack.A < 100;
            if (!hasRoom)
            {
                da(stack, symbol);
            }
            else
            {
                stack.H[stack.A] = entry;
                entry.p = state;
                entry.V = value;
                entry.o = symbol;
            }
        }
    }
}
