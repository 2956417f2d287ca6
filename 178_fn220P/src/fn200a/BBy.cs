/*
 * Extends Bpn and adds one method that accepts another Bpn instance.
 */
namespace fn200a
{
    internal interface BBy : Bpn
    {
        void qV(Bpn p0);
    }
}
