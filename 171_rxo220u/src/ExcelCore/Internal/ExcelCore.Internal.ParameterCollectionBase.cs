/*
 * Gives the provider's parameter collections a common abstract base over DbParameterCollection
 * without adding members.
 */
using System.Data.Common;

#nullable disable
namespace ExcelCore.Internal
{
    public abstract class ParameterCollectionBase : DbParameterCollection
    {
    }
}
