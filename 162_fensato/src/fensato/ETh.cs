/*
 * Collects column values while visiting a tree. For each VTf, a non-null Ht() that the ETr test
 * accepts is appended to the caller's _columns list, which is shared with the caller. All other
 * node types are ignored.
 */
namespace fensato
{
    internal sealed class ETh : global::fensato.VIT
    {
        private readonly global::fensato.VTI<global::fensato.VTM> _columns;
        private readonly global::fensato.ETr _test;

        public ETh(global::fensato.VTI<global::fensato.VTM> columns, global::fensato.ETr cv)
        {
            _columns = columns;
            _test = cv;
        }
        public void Az(global::fensato.VMP e)
        {
            return;
        }
        public void Az(global::fensato.VTh e)
        {
            return;
        }
        public void Az(global::fensato.VTf e)
        {
            global::fensato.VTM val = e.Ht();
            if ((val == null))
            {
                return;
            }
            if (_test.yz(val))
            {
                _columns.Add(val);
            }
        }
        public void Az(global::fensato.VdW e)
        {
            return;
        }
        public void Az(global::fensato.VTz e)
        {
            return;
        }
    }
}
