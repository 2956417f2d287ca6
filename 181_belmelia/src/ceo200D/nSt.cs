/*
 * Pushes a state, value and node onto a 100-slot stack, calling ue instead when no slot is left.
 */
namespace ceo200D
{
    internal partial class nSt
    {
        static void Push(nSt.iu stack, int state, int value, nSt.pl node)
        {
            nSt.ir entry = new nSt.ir();

            // The index rises before the check, so h of 99 becomes 100 and takes the ue branch.
            stack.h++;

            bool hasRoom = stack.h < 100;
            if (hasRoom == false)
            {
                ue(stack, node);
            }
            else
            {
                stack.c[stack.h] = entry;

                entry.T   = state;
                entry.F   = value;
                entry.fof = node;
            }
        }
    }
}
