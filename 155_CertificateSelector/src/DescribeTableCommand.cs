/*
 * Passes the context and the TableName value from context.VR to the inherited O method; Describe
 * returns null.
 */
namespace CertificateSelector
{
    internal class DescribeTableCommand : CommandHelper, ICommand
    {
        public string Describe()
        {
            string info = null;
            return info;
        }

        public void Execute(CommandContext context)
        {
            O(context, context.VR("TableName"));
        }
    }
}
