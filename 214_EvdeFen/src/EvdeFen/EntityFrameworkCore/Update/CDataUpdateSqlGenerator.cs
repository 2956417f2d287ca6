using Annotations;
using EvdeFen.EntityFrameworkCore.Update.Internal;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Update;

namespace EvdeFen.EntityFrameworkCore.Update
{
  /// <summary>
  /// Generates SQL statements to save the data contained in the context.
  /// </summary>
  public class CDataUpdateSqlGenerator : UpdateSqlGeneratorBase
  {
    /// <summary>
    /// Constructor for the generator.
    /// </summary>
    /// <param name="dependencies">Dependencies required for this constructor.</param>
    public CDataUpdateSqlGenerator(UpdateSqlGeneratorDependencies dependencies) : base(dependencies)
    {
    }
  }
}
