/*
 * Chooses value generators for properties. String properties generated on add get a temporary
 * GUID-based string; every other property is handled by the relational selector.
 */
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.ValueGeneration;
using System;

namespace EvdeFen.EntityFrameworkCore.ValueGeneration
{
    public class CDataValueGeneratorSelector : RelationalValueGeneratorSelector
    {
        public CDataValueGeneratorSelector(ValueGeneratorSelectorDependencies dependencies) : base(dependencies)
        {
        }

        public override ValueGenerator Create(IProperty property, IEntityType entityType)
        {
            // The string check uses the type returned by ClrTypeMapper.C for the property's CLR
            // type. Only ValueGenerated.OnAdd qualifies, so OnAddOrUpdate string properties go to
            // the base.
            if (ClrTypeMapper.C(property.ClrType) == typeof(string) && property.ValueGenerated == ValueGenerated.OnAdd)
                return new TemporaryStringValueGenerator();

            return base.Create(property, entityType);
        }
    }

    sealed class TemporaryStringValueGenerator : ValueGenerator<string>
    {
        /// <summary>
        /// Marks each generated value as temporary rather than final.
        /// </summary>
        public override bool GeneratesTemporaryValues => true;

        public override string Next(EntityEntry entry)
        {
            // Each call returns a new GUID in its 36-character hyphenated form, so values
            // practically never repeat across entities.
            return Guid.NewGuid().ToString();
        }
    }
}
