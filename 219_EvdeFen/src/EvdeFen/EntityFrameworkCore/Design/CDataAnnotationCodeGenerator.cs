/*
 * Hooks the provider into EF Core's design-time annotation code generation, adding nothing to the
 * base AnnotationCodeGenerator.
 */
using Microsoft.EntityFrameworkCore.Design;

namespace EvdeFen.EntityFrameworkCore.Design
{
    public class CDataAnnotationCodeGenerator : AnnotationCodeGenerator
    {
        public CDataAnnotationCodeGenerator(
            AnnotationCodeGeneratorDependencies dependencies) : base(dependencies)
        {
        }
    }
}
