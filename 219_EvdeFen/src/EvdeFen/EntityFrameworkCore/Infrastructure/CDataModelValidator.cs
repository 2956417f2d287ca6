/*
 * Registers a relational model validator for the provider that passes both dependency sets to
 * RelationalModelValidator and adds no checks of its own.
 */
using EvdeFen.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;

namespace EvdeFen.EntityFrameworkCore.Infrastructure
{
	public class CDataModelValidator : RelationalModelValidator
	{
		public CDataModelValidator(
			ModelValidatorDependencies dependencies,
			RelationalModelValidatorDependencies relationalDependencies)
			: base(dependencies, relationalDependencies)
		{
		}
	}
}
