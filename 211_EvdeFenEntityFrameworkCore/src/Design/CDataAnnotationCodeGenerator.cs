/*
 * Annotation code generator for the provider that adds nothing to EF Core's relational default
 * behaviour.
 */
using Microsoft.EntityFrameworkCore.Design;

namespace EvdeFen.EntityFrameworkCore.Design
{
    public class CDataAnnotationCodeGenerator : AnnotationCodeGenerator
    {
        public CDataAnnotationCodeGenerator(AnnotationCodeGeneratorDependencies dependencies)
            : base(dependencies)
        {
        }
    }
}
