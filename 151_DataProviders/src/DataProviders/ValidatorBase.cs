/*
 * Abstract base type whose only member is a protected constructor.
 */
using lk1501j;

namespace DataProviders
{
	internal abstract class ValidatorBase
	{
		protected ValidatorBase()
		{
		}
	}
}
