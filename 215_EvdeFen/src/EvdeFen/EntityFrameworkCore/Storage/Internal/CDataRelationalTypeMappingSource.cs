/*
 * Type mapping source that declares no mappings of its own, so every mapping comes from
 * SqlTypeMappingSource.
 */
using System.Collections.Concurrent;
using Microsoft.EntityFrameworkCore.Metadata;

using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Annotations;

namespace EvdeFen.EntityFrameworkCore.Storage.Internal
{
    public class CDataRelationalTypeMappingSource : SqlTypeMappingSource
    {
        /// <summary>
        /// Passes null for both dependency sets to the base constructor.
        /// </summary>
        public CDataRelationalTypeMappingSource()
            : this(null, null)
        {
        }

        public CDataRelationalTypeMappingSource(TypeMappingSourceDependencies dependencies, RelationalTypeMappingSourceDependencies relationalDependencies ) : base(dependencies, relationalDependencies)
        {
        }

    }


}
