/*
 * Hands the whole reset to CommandHelper.Y with the command context; Describe returns null.
 */
namespace CertificateSelector
{
    internal class ResetConnectionCommand : CommandHelper, ICommand
    {

		public string Describe()
        {
            string info = null;
            return info;
        }

        public void Execute(CommandContext context)
        {
            CommandHelper.Y(context);
        }
    }
}
