/*
 * Convention set builder that adds no conventions of its own. It hands the provider and relational
 * dependencies to RelationalConventionSetBuilder, so models are built with the base relational
 * conventions.
 */
using Microsoft.EntityFrameworkCore.Metadata.Conventions;
using EvdeFen.EntityFrameworkCore.Metadata.Conventions.Internal;
using EvdeFen.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Conventions.Infrastructure;

namespace EvdeFen.EntityFrameworkCore.Metadata.Conventions {
  public class CDataConventionSetBuilder : RelationalConventionSetBuilder {
    public CDataConventionSetBuilder(ProviderConventionSetBuilderDependencies dependencies, RelationalConventionSetBuilderDependencies relationalDependencies) 
      : base(dependencies, relationalDependencies) { }
  }
}
