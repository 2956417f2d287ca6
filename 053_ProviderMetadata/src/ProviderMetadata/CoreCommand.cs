/*
 * Sets its own error message and error code paths before base initialization, and installs
 * CoreHandler as the connection handler.
 */
using System.Data.Common;

namespace ProviderMetadata
{
internal class CoreCommand : CommandBase
{
public override void Initialize(ExecutionContext context)
{
CommandBase.ErrorMessagePaths = new string[]{"/json/error_summary"};
CommandBase.ErrorCodePaths = new string[]{"/json/error/.tag"};
base.Initialize(context);
}
public override void CreateHandlers()
{
this.ConnectionHandler = new CoreHandler();
}
}
}
