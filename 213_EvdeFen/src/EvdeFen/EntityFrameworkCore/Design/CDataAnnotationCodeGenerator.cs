/*
 * Annotation code generator for scaffolding that keeps all of AnnotationCodeGenerator's behaviour;
 * its constructor only forwards the dependencies.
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
