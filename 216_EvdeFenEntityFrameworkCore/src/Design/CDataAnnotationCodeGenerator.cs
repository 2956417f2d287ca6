/*
 * Provides the provider's annotation code generator; it passes its dependencies to the base and
 * adds no behavior of its own.
 */
using Microsoft.EntityFrameworkCore.Design;

namespace EvdeFen.EntityFrameworkCore.Design
{
    public class CDataAnnotationCodeGenerator : AnnotationCodeGenerator
    {
        public CDataAnnotationCodeGenerator(
            AnnotationCodeGeneratorDependencies dependencies)
            : base(dependencies)
        {
        }
    }
}
