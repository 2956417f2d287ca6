/*
 * Wraps a provider command so that cancelling it is passed on to an inner DbCommand, if one is
 * held.
 */
namespace XmlDataProvider
{
    using System.Data.Common;

    internal class CancellableDbCommand : DbCommandBase
    {
        private DbCommand innerCommand;

        public CancellableDbCommand(ProviderConnection connection, CommandOptions options) : base(connection, options)
        {
        }

        /// <summary>
        /// Does nothing when no inner command is set; otherwise it calls that command's Cancel.
        /// </summary>
        public void CancelCommand()
        {
            bool flag = this.innerCommand == null;
            if (!flag)
            {
                this.innerCommand.Cancel();
            }
        }
    }
}
