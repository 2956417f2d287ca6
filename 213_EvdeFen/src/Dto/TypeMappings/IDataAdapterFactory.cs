/*
 * Declares a contract for objects that create a DbDataAdapter.
 */
using System.Data.Common;
using System.Runtime.CompilerServices;

namespace Dto.TypeMappings
{
    internal interface IDataAdapterFactory
    {
        DbDataAdapter CreateDataAdapter();
    }

}
