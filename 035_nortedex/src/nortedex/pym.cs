/*
 * Pushes a frame holding current, target and scope onto stack, or calls dk once the depth reaches
 * 100.
 */
namespace nortedex
{
    internal partial class pym
    {
        private static void wL(hp stack, int current, int target, YM scope)
        {
            hn frame = new hn();
            stack.W++;
            // W is incremented before this check, so a push that takes W from 99 to 100 calls dk
            // and stores no frame.
            if (stack.W >= 100)
            {
                dk(stack, scope);
            }
            else
            {
                stack.bsp[stack.W] = frame;
                frame.R = current;
                frame.T = target;
                frame.S = scope;
            }
        }
    }
}
