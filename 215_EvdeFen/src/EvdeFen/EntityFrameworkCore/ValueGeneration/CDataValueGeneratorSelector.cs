/*
 * Picks value generators for properties. String properties that are generated on add get a
 * TemporaryStringValueGenerator, and every other property falls back to
 * RelationalValueGeneratorSelector.
 */
using Annotations;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.ValueGeneration;
using System;

namespace EvdeFen.EntityFrameworkCore.ValueGeneration
{
    public class CDataValueGeneratorSelector : RelationalValueGeneratorSelector
    {
        public CDataValueGeneratorSelector(ValueGeneratorSelectorDependencies dependencies) : base(dependencies) { }

        public override ValueGenerator Create(IProperty property, IEntityType entityType)
        {
            if (NullableTypeExtensions.GetUnderlyingType(property.ClrType) == typeof(string) && property.ValueGenerated == ValueGenerated.OnAdd)
                return new TemporaryStringValueGenerator();
            return base.Create(property, entityType);
        }
    }

    internal sealed class TemporaryStringValueGenerator : ValueGenerator<string>
    {
        /// <summary>
        /// Values are marked temporary, so EF treats them as placeholders that the store can
        /// replace when the row is saved.
        /// </summary>
        public override bool GeneratesTemporaryValues => true;

        public override string Next(Microsoft.EntityFrameworkCore.ChangeTracking.EntityEntry entry)
        {
            // Each call yields a fresh GUID in its default 36-character hyphenated form.
            return Guid.NewGuid().ToString();
        }
    }
}
