/*
 * Returns a new CreateRequest as the command on each call.
 */
namespace App.Lookups
{
	internal sealed class CommandFactory : CommandFactoryBase
	{
		public override ICommand CreateCommand()
		{
			ICommand command = new CreateRequest();
			return command;
		}
	}
}
