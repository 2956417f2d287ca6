/*
 * Gives string properties filled on add temporary GUID strings; all other properties use the
 * relational default selection.
 */
using System;
using Dto.TypeMappings;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.ValueGeneration;

namespace EvdeFen.EntityFrameworkCore.ValueGeneration
{
    public class CDataValueGeneratorSelector : RelationalValueGeneratorSelector
    {
        public CDataValueGeneratorSelector(ValueGeneratorSelectorDependencies dependencies) : base(dependencies)
        {
        }

        public override ValueGenerator Create(IProperty property, ITypeBase typeBase)
        {
            // Only a type that is string after GetNonNullableType, with ValueGenerated exactly
            // OnAdd, qualifies; OnAddOrUpdate goes to the base.
            if (TypeExtensions.GetNonNullableType(property.ClrType) == typeof(string)
                && property.ValueGenerated == ValueGenerated.OnAdd)
                            {
                return new TemporaryStringValueGenerator();
            }
            return base.Create(property, typeBase);
        }
    }

    internal sealed class TemporaryStringValueGenerator : ValueGenerator<string>
    {
        /// <summary>
        /// Temporary values mark the GUID string as a placeholder, which EF Core expects to be
        /// replaced by the database-generated value on save.
        /// </summary>
        public override bool GeneratesTemporaryValues => true;

        public override string Next(EntityEntry entry) => Guid.NewGuid().ToString();
    }
}
