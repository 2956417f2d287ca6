/*
 * yq maps a name to another Lkp; mT takes a name and an index.
 */
namespace aldetor
{
    internal interface Lkp
    {
        Lkp yq(string name);

        Lkm mT(string name, int index);
    }
}
