/*
 * Configures an SQL-to-CQL adapter for Cassandra column families: the constructor registers an EIT
 * built from this adapter and the live-connect flag, then applies one VIz option set; dC builds a
 * fresh adapter with the same two flags.
 */
using rd;

namespace fensato
{
    /// <summary>
    /// Represents the adapter that converts SQL statements to
    /// those fitting a column family in Cassandra.
    /// </summary>
    internal sealed class EII : VTP
    {
        private bool literalExactness = false;
        private bool isLiveConnect = false;
        public EII(bool literalExactness,
            bool isLiveConnect) : base(null)
        {
            this.isLiveConnect = isLiveConnect;
            this.literalExactness = literalExactness;
            o(new EIT(this, this.isLiveConnect));
            VIz option
                = VIz.q.j();
            // With literalExactness on, the name format wraps the placeholder in double quotes, so
            // x renders as "x"; otherwise the name is left bare.
            if (this.literalExactness)
            {
                option.m("\"{0}\"");
            }
            else
            {
                option.m("{0}");
            }
            option.c(false);
            option.U(true);
            option.Q("@{0}");
            this.V(option);
        }
        public override string dv()
        {
            string retStr = "CQL";
            return retStr;
        }
        public override VTP dC()
        {
            VTP proto = new EII(literalExactness, isLiveConnect);
            return proto;
        }
    }// end of EII
}
