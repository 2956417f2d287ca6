/*
 * Maps a name within one data set to another data set.
 */
using System.Data.Common;

namespace AccessDataProvider {
    internal interface IIdentifierMapper {
        IDataSet ResolveDataSet(IDataSet dataSet, string name);
    }
}
