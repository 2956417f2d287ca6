/*
 * Chooses value generators for properties. Strings generated on add get a temporary value built
 * from a GUID, and every other property is left to the relational selector.
 */
using System;
using Annotations;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.ValueGeneration;

namespace EvdeFen.EntityFrameworkCore.ValueGeneration
{
    public class CDataValueGeneratorSelector : RelationalValueGeneratorSelector
    {
        public CDataValueGeneratorSelector(ValueGeneratorSelectorDependencies dependencies)
            : base(dependencies)
        {
        }

        public override ValueGenerator Create(IProperty property, IEntityType entityType)
        {
            var type = ClrTypeResolver.UnwrapNullableType(property.ClrType);
            // Only string properties marked ValueGenerated.OnAdd take this path. A string key
            // generated on add, for example, gets a new 36-character hyphenated GUID string.
            if (type == typeof(string) && property.ValueGenerated == ValueGenerated.OnAdd)
                return new TemporaryStringValueGenerator();

            return base.Create(property, entityType);
        }
    }

    internal sealed class TemporaryStringValueGenerator : ValueGenerator<string>
    {
        /// <summary>
        /// The values are flagged as temporary, so EF Core treats them as placeholders rather than
        /// final values.
        /// </summary>
        public override bool GeneratesTemporaryValues => true;
        public override string Next(EntityEntry entry)
        {
            return Guid.NewGuid().ToString();
        }
    }
}
