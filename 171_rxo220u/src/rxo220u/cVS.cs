/*
 * Extends XZ. vN/ML pair a clc and ve/MW a JMk as take-and-return members.
 */
namespace rxo220u
{
    internal interface cVS : XZ
    {
        void vN(clc input);
        clc ML();
        bool Ms();
        void ve(JMk input);
        JMk MW();

    }
}
