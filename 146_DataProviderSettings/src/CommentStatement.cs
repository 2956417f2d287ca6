/*
 * Statement node that carries only a text field and visits nothing.
 */
namespace DataProviderSettings
{
    internal class CommentStatement : CommandBase
    {
        public CommentStatement(ServiceContext context)
            : base(context)
        {
        }
        private string text = null;
        public override void Accept(CommandVisitor visitor)
        {
        }
        public override object Clone()
        {
            // The copy is built with a null context; CopyFrom then supplies the base fields and
            // the text.
            CommentStatement result = new CommentStatement(null);
            result.CopyFrom(this);
            object copy = result;
            return copy;
        }
        protected override void CopyFrom(CommandBase source)
        {
            base.CopyFrom(source);
            // The cast requires source to be a CommentStatement; any other CommandBase makes it
            // throw InvalidCastException.
            CommentStatement other = (CommentStatement)source;
            this.text = other.text;
        }
    }
}
