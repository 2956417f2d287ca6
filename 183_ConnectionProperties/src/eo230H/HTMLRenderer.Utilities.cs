/*
 * Pushes a start/end range and its owner onto a bounded stack, and passes the stack to Jb instead
 * when it is full.
 */
namespace eo230H
{
    internal partial class yKA
    {
        private static void WP(yKA.bbK stack, int start, int end, yKA.bbs owner)
        {
            yKA.bbT entry = new yKA.bbT();
            stack.S++;
            // S is raised before this check, so the highest slot ever written is 99.
            bool hasRoom = stack.S < 100;
            if (!hasRoom)
            {
                Jb(stack, owner);
            }
            else
            {
                stack.kvu[stack.S] = entry;
                entry.S = start;
                entry.Q = end;
                entry.kvt = owner;
            }
        }
    }
}
