/*
 * Gathers the provider's method call translators into one relational translator provider. The
 * constructor builds each translator over the same SQL expression factory, taken from the
 * dependencies. It then registers them all with the base, which consults them when a LINQ method
 * call must become SQL.
 */
using ScaffoldingBase;
using Microsoft.EntityFrameworkCore.Query;

namespace EvdeFen.EntityFrameworkCore.Query.ExpressionTranslators
{
	public class CDataCompositeMethodCallTranslator : RelationalMethodCallTranslatorProvider
	{
		public CDataCompositeMethodCallTranslator(RelationalMethodCallTranslatorProviderDependencies dependencies) : base(dependencies)
		{
			var sqlExpressionFactory = dependencies.SqlExpressionFactory;
			var translators = new IMethodCallTranslator[]
			{
				new CDataMathTranslator(sqlExpressionFactory),
				new CDataObjectToStringTranslator(sqlExpressionFactory),
				new CDataStartsEndsWithContainsTranslator(sqlExpressionFactory),
				new CDataStringLengthTranslator(sqlExpressionFactory),
				new CDataStringMethodTranslator(sqlExpressionFactory),
				new CDataToLowerToUpperTranslator(sqlExpressionFactory),
				new CDataTrimTranslator(sqlExpressionFactory),
				new CDataStringSubstringTranslator(sqlExpressionFactory),
				new CDataDateDifferenceTranslator(sqlExpressionFactory),
				new CDataIsNaNInfinityTranslator(sqlExpressionFactory),
				new CDataStringTrimTranslator(sqlExpressionFactory),
				new CDataDateAddTranslator(sqlExpressionFactory),
				new CDataDateListTranslator(sqlExpressionFactory),
				new CDataDatePartTranslator(sqlExpressionFactory),
				new CDataAdditionalMethodTranslator(sqlExpressionFactory),
			};

			// AddTranslators hands the whole array to the base in a single call, in the order
			// listed above.
			AddTranslators(translators);
		}
	}
}
