/*
 * Gives the provider's factory a common abstract base over DbProviderFactory without adding
 * members.
 */
using System.Data.Common;

#nullable disable
namespace ExcelCore.Internal
{
    public abstract class ProviderFactoryBase : DbProviderFactory
    {
    }
}
