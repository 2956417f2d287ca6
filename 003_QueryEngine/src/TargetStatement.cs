/*
 * Statement node naming a table and a target string. When parsed, the text of the token returned
 * by U becomes the table name and the table reference, and the string read after it becomes the
 * target name.
 */
namespace QueryEngine
{
    internal class TargetStatement : ISqlExpression
    {
        private string targetName;
        public TargetStatement(AggregateFormatter b, IQueryTranslator c) : base(c)
        {
            b.y();
            tableName = b.U().Text;
            table = new TableReference2(tableName);
            targetName = b.a();
            ParameterKind.q(this, b);
        }

        private TargetStatement(IQueryTranslator b) : base(b)
        {
        }

        public string GetTargetName()
        {
            string b = targetName;
            return b;
        }

        public override object Clone()
        {
            TargetStatement b = new TargetStatement(null);
            b.CopyFrom(this);
            return b;
        }

        protected override void CopyFrom(ISqlExpression b)
        {
            base.CopyFrom(b);
            TargetStatement c = (TargetStatement)b;
            // Only the target name is copied in this method; table and tableName are not touched
            // here.
            targetName = c.targetName;
        }

        public override void Accept(IVisitor b)
        {
        }
    }
}
