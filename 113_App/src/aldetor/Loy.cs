/*
 * Three members: aq takes a name, while BB and au take an LkH target.
 */
namespace aldetor
{
    internal interface Loy
    {
        void aq(string name);
        void BB(LkH target, bool flag);
        Lgz au(LkH target);
    }
}
