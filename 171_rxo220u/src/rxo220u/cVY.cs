/*
 * Extends dd. kg returns an XV and kX a dd, and DF returns a cVS for an XZ, a JMV and a clc.
 */
namespace rxo220u
{
    internal interface cVY : dd
    {
        cQJ DJ(JXk input1, JMk input2, JXl input3);
        lO sQ(cVS input1, JGp input2, int input3, bool input4);
        XV kg();
        JYR vy(JGh input);
        dd kX();
        void va(XZ input);
        cVA kZ();
        cVS DF(XZ input1, JMV input2, clc input3);
    }
}
