/*
 * An empty abstract layer between DbProviderFactory and the SQL factory.
 */
namespace ruo240C
{
	public abstract class vW : System.Data.Common.DbProviderFactory
	{
	}
}
