using System;
using Annotations;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.EntityFrameworkCore.Infrastructure.Internal;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.ValueGeneration;
using Microsoft.EntityFrameworkCore.ValueGeneration.Internal;

namespace EvdeFen.EntityFrameworkCore.ValueGeneration
{
  /// <summary>
  /// Selects the appropriate Entity Framework Core value generator given the property to generate for.
  /// </summary>
  public class CDataValueGeneratorSelector : RelationalValueGeneratorSelector
  {
    /// <summary>
    /// The constructor for CDataValueGeneratorSelector.
    /// </summary>
    public CDataValueGeneratorSelector(ValueGeneratorSelectorDependencies dependencies)
      : base(dependencies)
    {
    }

    /// <summary>
    /// Creates a value generator for the property.
    /// </summary>
    public override ValueGenerator Create(IProperty property, IEntityType entityType)
    {
      // Only string keys generated on add get a temporary value; every other property goes to the
      // base relational selector.
      if (NullableTypeExtensions.GetUnderlyingType(property.ClrType) == typeof(string) && property.ValueGenerated == ValueGenerated.OnAdd)
      {
        return new TemporaryStringValueGenerator();
      }
      return base.Create(property, entityType);
    }
  }

  /// <summary>
  /// A value generator to generate a temporary value with a Guid string.
  /// </summary>
  sealed class TemporaryStringValueGenerator : ValueGenerator<string>
  {
    /// <summary>
    /// Generator generates temporary values.
    /// </summary>
    public override bool GeneratesTemporaryValues => true;

    /// <summary>
    /// Generates the next value.
    /// </summary>
    public override string Next(EntityEntry entry)
    {
      // A new Guid string makes each temporary key unique within the context until the data source
      // provides the real value.
      return Guid.NewGuid().ToString();
    }
  }
}
