/*
 * WP resolves the table handle m from the connection and transform:tableName, and WN passes the
 * record's WD value to jwo220B.WP.d and then sets t.
 */
using JSON;

namespace jwo220B
{

    internal class MCW : MCY
    {
        protected internal string K;
        protected internal IJ m;
        protected internal bool t = false;
        private bool alwaysContinue = false;


        public override void WP(JGI formatter)
        {
            
            K = formatter.aM("transform:tableName");
            m = jwo220B.WP.X((oC)formatter.aS("connection"), K);
        }

        public override void WN(JID data)
        {
            jwo220B.WP.d((JhN)data.WD(), m, "other:internalname");
            t = true;
        }

        public override bool bq()
        {
            // alwaysContinue stays false here, so this turns false after the first WN.
            return alwaysContinue ? true : !t;
        }
    }
}
