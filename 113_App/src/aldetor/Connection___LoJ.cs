/*
 * Three interfaces, with LoH extending LoL; every member acts on an LkH target.
 */
namespace aldetor
{
    internal interface LoH : LoL
    {
        void aa(LkH target);
        void TV(LkH target, LIk value);
        void ay(LkH target);
    }

    internal interface LoJ
    {
        void aR(LkH target);
    }

    internal interface LoL
    {
        void Ts(LkH target, LIJ value);
    }
}
