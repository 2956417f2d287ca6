/*
 * A column node that carries a join. Both constructors pass (targetName, sourceName) to the base
 * in that order. N returns the source name, o the target name that AppendColumn matches against
 * column paths, and p the clause that Slg.t adds to FROM. VT builds a copy from J(), m() and the
 * clause, then copies the remaining state with Au.
 */
namespace ehp200V
{
    internal class Slp : npQ
    {
        private string sourceName;
        private string targetName;
        private string clause;

        public Slp(string sourceName, string targetName) : base(targetName, sourceName)
        {
            this.sourceName = sourceName;
            this.targetName = targetName;
        }

        public Slp(string sourceName, string targetName, string clause) : base(targetName, sourceName)
        {
            this.sourceName = sourceName;
            this.targetName = targetName;
            this.clause = clause;
        }

        public string p()
        {
            string result = clause;
            return result;
        }

        public void B(string clause)
        {
            this.clause = clause;
        }

        public string N()
        {
            string result = sourceName;
            return result;
        }

        public string o()
        {
            string result = targetName;
            return result;
        }

        public override object VT()
        {
            Slp copy = new Slp(J(), m(), clause);
            copy.Au(this);
            object result = copy;
            return result;
        }
    }
}
