/*
 * Internal subclass of Lsn that only passes its two constructor arguments to the base.
 */
namespace dds240O
{
internal class gtP : Lsn
{
    public gtP(gtq qNor, Lyk<LAP> fListTmp) : base(qNor, fListTmp)
    {
    }
}
}
