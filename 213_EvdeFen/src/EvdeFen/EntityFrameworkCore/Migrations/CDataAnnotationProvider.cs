/*
 * Supplies migration annotations for columns: it takes the first property mapped to each column
 * and yields an Autoincrement annotation when that property gets its value on add.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Metadata.Internal;

namespace EvdeFen.EntityFrameworkCore.Migrations
{
	public class CDataAnnotationProvider
		: RelationalAnnotationProvider
	{
		public CDataAnnotationProvider(RelationalAnnotationProviderDependencies dependencies)
			: base(dependencies)
		{
		}

		public override IEnumerable<IAnnotation> For(IColumn column, bool designTime)
		{
			// First throws when the column has no property mappings.
			var property = column.PropertyMappings.First().Property;

			// This test needs only the entity to have a primary key; the property itself need not
			// be part of it.
			if (property.DeclaringEntityType.FindPrimaryKey() != null
				&& property.ValueGenerated == ValueGenerated.OnAdd) {
				yield return new Annotation("Autoincrement", true);
			}
		}
	}
}
