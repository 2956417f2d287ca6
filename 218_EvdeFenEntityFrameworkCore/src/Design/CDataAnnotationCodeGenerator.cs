/*
 * Annotation code generator that adds nothing to AnnotationCodeGenerator and only forwards its
 * dependencies, so it can be registered under its own type.
 */
using Microsoft.EntityFrameworkCore.Design;
using Microsoft.EntityFrameworkCore.Metadata;

namespace EvdeFen.EntityFrameworkCore.Design {
  public class CDataAnnotationCodeGenerator : AnnotationCodeGenerator {
    public CDataAnnotationCodeGenerator(AnnotationCodeGeneratorDependencies dependencies)
    : base(dependencies) { }
  }
}
