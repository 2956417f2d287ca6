using System.Collections.Generic;
using System.Linq;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;

namespace EvdeFen.EntityFrameworkCore.Migrations
{
    public class CDataAnnotationProvider : RelationalAnnotationProvider
    {
        public CDataAnnotationProvider(RelationalAnnotationProviderDependencies dependencies) : base(dependencies)
        {
        }

        /// <summary>
        ///     Returns annotations that should be associated with this column in migrations generated
        ///     for the current model.
        /// </summary>
        /// <param name="column"> The column to get annotations for. </param>
        /// <param name="designTime">
        ///     Indicates whether or not the operations will be used for generated migrations
        ///     during design-time. Some annotations are ignored during run-time scaffolding.
        /// </param>
        /// <returns> The annotations to be associated with the column. </returns>
        public override IEnumerable<IAnnotation> For(IColumn column, bool designTime)
        {
            // Only the first property mapping is read; a column with no mappings makes First
            // throw.
            var property = column.PropertyMappings.First().Property;
            // Any property generated on add, in an entity that has a primary key, is marked, not
            // only key properties. No other annotation is returned for any column.
            if (property.DeclaringEntityType.FindPrimaryKey() != null
                && property.ValueGenerated == ValueGenerated.OnAdd)
            {
                yield return new Annotation("Autoincrement", true); // use the autoincrement property of the engine
            }
        }
    }
}
