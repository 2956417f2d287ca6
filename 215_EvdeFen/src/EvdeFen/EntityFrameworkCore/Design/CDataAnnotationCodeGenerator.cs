using Microsoft.EntityFrameworkCore.Design;

namespace EvdeFen.EntityFrameworkCore.Design
{
    /// <summary>
    /// Generates code for EF Core annotations.
    /// </summary>
    public class CDataAnnotationCodeGenerator : AnnotationCodeGenerator
    {
        /// <summary>
        /// Uses the base annotation code generation unchanged.
        /// </summary>
        public CDataAnnotationCodeGenerator(AnnotationCodeGeneratorDependencies dependencies) : base(dependencies)
        {
        }
    }
}
