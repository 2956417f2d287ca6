/*
 * Pushes an entry holding two integers and a value onto a 100-slot stack, and passes the value to
 * lC instead when the stack is full.
 */
namespace dgp220H
{
    internal partial class TOg
    {
        private static void gL(TOg.Xf stack, int first, int second, TOg.XS value)
        {
            TOg.Xe entry = new TOg.Xe();
            // The counter is incremented before the capacity check, so it stays advanced even when
            // lC receives the value.
            stack.D++;
            bool hasRoom = (stack.D < 100);
            if (!hasRoom)
            {
                lC(stack, value);
            }
            else
            {
                stack.V[stack.D] = entry;
                entry.Y = first;
                entry.K = second;
                entry.gip = value;
            }
        }
    }
}
