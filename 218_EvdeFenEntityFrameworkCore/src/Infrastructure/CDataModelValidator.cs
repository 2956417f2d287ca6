/*
 * Model validator that keeps RelationalModelValidator's checks unchanged and only passes the core
 * and relational validator dependencies through to its base.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace EvdeFen.EntityFrameworkCore.Infrastructure {
  public class CDataModelValidator : RelationalModelValidator {
    public CDataModelValidator(
      ModelValidatorDependencies dependencies,
      RelationalModelValidatorDependencies relationalDependencies)
      : base(dependencies, relationalDependencies) {}
  }
}
