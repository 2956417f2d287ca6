using EvdeFen.EntityFrameworkCore.Query;
using Microsoft.EntityFrameworkCore.Internal;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Metadata.Internal;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.EntityFrameworkCore.ValueGeneration;
using System.Diagnostics.CodeAnalysis;


namespace EvdeFen.EntityFrameworkCore.ValueGeneration
{
    /// <inheritdoc />
    public class CDataValueGeneratorCache : Microsoft.EntityFrameworkCore.ValueGeneration.ValueGeneratorCache
    {
        /// <inheritdoc />
        public CDataValueGeneratorCache(ValueGeneratorCacheDependencies dependencies)
            : base(dependencies)
        {
        }
    }
}
