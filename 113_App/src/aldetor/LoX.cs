/*
 * Declares a single member, ai, that takes an LTI value.
 */
namespace aldetor
{
    internal interface LoX
    {
        void ai(LTI value);
    }
}
