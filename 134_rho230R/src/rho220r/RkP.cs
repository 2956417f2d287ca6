/*
 * Pushes a state, position and value record onto a stack capped at index 99, and passes the value
 * to nr when the stack is full.
 */
namespace rho220r
{
    internal partial class RkP 
    {
        private static void UP(lXG stack, int state, int position, lXb value)
        {
            lXW entry = new lXW();
            // L is raised before the test, so from 98 it stores at 99, but from 99 it reaches 100
            // and goes to nr.
            stack.L++;
            bool hasRoom = stack.L < 100;
            if (hasRoom == false)
            {
                nr(stack, value);
            }
            else
            {
                stack.e[stack.L] = entry;
                entry.t = state;
                entry.j = position;
                entry.T = value;
            }
        }
    }
}
