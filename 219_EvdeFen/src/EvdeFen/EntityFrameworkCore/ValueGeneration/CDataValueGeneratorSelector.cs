/*
 * Chooses value generators for the provider. String properties generated on add get a GUID-based
 * temporary generator, and every other property is left to the relational selector.
 */
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.EntityFrameworkCore.ValueGeneration;
using System;
using ScaffoldingBase;

namespace EvdeFen.EntityFrameworkCore.ValueGeneration
{
    public class CDataValueGeneratorSelector : RelationalValueGeneratorSelector
    {
        public CDataValueGeneratorSelector(
            ValueGeneratorSelectorDependencies dependencies)
            : base(dependencies)
        {
        }

        public override ValueGenerator Create(IProperty property, IEntityType entityType)
        {
            // The CLR type goes through ClrTypeResolver.ResolveType before the comparison, so the
            // check uses that result rather than property.ClrType directly.
            if (ClrTypeResolver.ResolveType(property.ClrType) == typeof(string)
                && property.ValueGenerated == ValueGenerated.OnAdd)
            {
                return new TemporaryStringValueGenerator();
            }
            else
            {
                return base.Create(property, entityType);
            }
        }
    }

    internal sealed class TemporaryStringValueGenerator : ValueGenerator<string>
    {
        /// <summary>
        /// Marked temporary, so EF Core treats each generated GUID string as a placeholder rather
        /// than as a final value.
        /// </summary>
        public override bool GeneratesTemporaryValues => true;

        public override string Next(EntityEntry entry)
        {
            return Guid.NewGuid().ToString();
        }
    }
}
