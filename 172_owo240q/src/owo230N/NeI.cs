/*
 * Keeps items ordered by ascending long key on an NeJ list, storing each key in its node's o
 * field; c inserts in key order and every other method passes straight through to NeJ.
 */
namespace owo230N
{
    sealed class NeI
    {
        public NeJ.mF i()
        {
            NeJ.mF first = list.odt();

            return first;
        }

        public bool D()
        {
            bool empty = list.ods();

            return empty;
        }

        public NeJ.mF c(long key, object data)
        {
            NeJ.mF node = list.odY();
            while (node != null && ((long)node.o >= key)) node = node.g;

            NeJ.mF created = null;
            if (node == null)
            {
                created = list.ods() ? list.K(data) : list.In(list.odt(), data);
            }
            else
            {
                created = list.Ip(node, data);
            }
            created.o = key;

            return created;
        }

        public object zo(NeJ.mF node)
        {
            return list.O(node);
        }

        public void zh(NeJ.mF node)
        {
            list.B(node);
        }

        public void G(NeJ.mF first, NeJ.mF last)
        {
            list.Ia(first, last);
        }

        public void y()
        {
            list.odk();
        }

        public wfp e()
        {
            wfp items = list.odg();
            return items;
        }

        private NeJ list = new NeJ();
    }
}
