/*
 * Submit calls R with the command and then v; source defaults to null.
 */
namespace TwitterConnector
{
internal class CommandExecutor : ExecutorBase
{
public CommandExecutor() : this(null)
{
}
public CommandExecutor(ExecutorSource source) : base(source)
{
}
public void Submit(string command)
{
R(command);
v();
}
}
}
