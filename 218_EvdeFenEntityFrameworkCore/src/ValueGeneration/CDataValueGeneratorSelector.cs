/*
 * Chooses value generators for properties. String properties generated on add get a temporary GUID
 * string, and every other property is left to RelationalValueGeneratorSelector.
 */
using System;
using Annotations;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.ValueGeneration;

namespace EvdeFen.EntityFrameworkCore.ValueGeneration {
  public class CDataValueGeneratorSelector : RelationalValueGeneratorSelector {
    public CDataValueGeneratorSelector(ValueGeneratorSelectorDependencies dependencies) : base(dependencies) {
    }

    public override ValueGenerator Create(IProperty property, IEntityType entityType) {
      // Only ValueGenerated.OnAdd qualifies; OnAddOrUpdate and OnUpdate string properties go to
      // the base.
      if (ClrTypeMapper.UnwrapNullableType(property.ClrType) == typeof(string) &&
        property.ValueGenerated == ValueGenerated.OnAdd) {
        return new TemporaryStringValueGenerator();
      }
      return base.Create(property, entityType);
    }
  }

  internal sealed class TemporaryStringValueGenerator : ValueGenerator<string> {
    /// <summary>
    /// Marks the values as temporary, so EF treats them as placeholders until the store supplies
    /// the real ones.
    /// </summary>
    public override bool GeneratesTemporaryValues => true;
    public override string Next(Microsoft.EntityFrameworkCore.ChangeTracking.EntityEntry entry) {
      // Guid.ToString() gives 36 characters: 32 hex digits in hyphen-separated groups.
      string value = Guid.NewGuid().ToString();
      return value;
    }
  }
}
