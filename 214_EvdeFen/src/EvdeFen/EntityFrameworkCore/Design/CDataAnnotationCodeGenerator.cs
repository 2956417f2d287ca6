using Microsoft.EntityFrameworkCore.Design;
using Microsoft.EntityFrameworkCore.Metadata;

namespace EvdeFen.EntityFrameworkCore.Design
{
  /// <summary>
  /// A generator to create the C# code for reproducing metadata annotations.
  /// </summary>.
  public class CDataAnnotationCodeGenerator: AnnotationCodeGenerator
  {
    /// <summary>
    /// The constructor for the code generator.
    /// </summary>
    public CDataAnnotationCodeGenerator(AnnotationCodeGeneratorDependencies dependencies)
      : base(dependencies)
    {
    }
  }
}
