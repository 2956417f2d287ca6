/*
 * Declares an abstract DbProviderFactory subclass that adds no members of its own.
 */
using System.Data.Common;
using System.Drawing.Design;

namespace dwo240f
{
	public abstract class Ds : DbProviderFactory
	{
	}
}
