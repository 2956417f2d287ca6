namespace ks230A {
using System.Data.Common;

    public class PQz : PQg
    {
        public PQz(oF command) : base(command)
        {
            this.I = "INSERT";
        }

        public PQz(Pdo q, oF command) : base(q, command)
        {
            this.I = "INSERT";
        }

        public override object AD()
        {
            PQz a = new PQz(null);

            a.Ir(this);
            object b = a;

            return b;
        }
    }

}
