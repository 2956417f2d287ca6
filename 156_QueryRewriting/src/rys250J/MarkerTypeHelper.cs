/*
 * Wraps a riW in a rig tagged with a MarkerType through T, and tests whether nodes carry that tag.
 */
namespace rys250J
{
    internal sealed class MarkerTypeHelper : eo
    {
        public static rig Create(riW source)
        {
            rig result = new rig(source).T(new MarkerType());
            return result;
        }

        public static bool IsMarked(de node)
        {
            // A node counts as marked if it is a rig whose V() is a MarkerType, or if it is any
            // QFV.
            return (node is rig && ((rig)node).V() is MarkerType) || (node is QFV);
        }

        public MarkerTypeHelper()
        {
        }
    }
}
