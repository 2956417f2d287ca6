/*
 * Method call translator provider that registers the provider's own method translators on top of
 * the relational ones. The constructor builds all of them once, so each query compilation that
 * uses this provider sees the same set.
 */
using Annotations;
using Microsoft.EntityFrameworkCore.Query;
using Microsoft.EntityFrameworkCore.Storage;

namespace EvdeFen.EntityFrameworkCore.Query.ExpressionTranslators
{
    public class CDataCompositeMethodCallTranslator : RelationalMethodCallTranslatorProvider
    {
        internal static byte[] CachedBytes;

        public CDataCompositeMethodCallTranslator(
            RelationalMethodCallTranslatorProviderDependencies dependencies)
            : base(dependencies)
        {
            // Every translator is constructed with the same SQL expression factory, taken from the
            // dependencies.
            var sqlExpressionFactory = dependencies.SqlExpressionFactory;
            IMethodCallTranslator[] translators =
            {
                new SqlFunctionTranslatorI(sqlExpressionFactory),
                new SqlFunctionTranslatorD(sqlExpressionFactory),
                new SqlFunctionTranslatorP(sqlExpressionFactory),
                new SqlFunctionTranslatorK(sqlExpressionFactory),
                new SqlFunctionTranslatorJ(sqlExpressionFactory),
                new SqlFunctionTranslatorA(sqlExpressionFactory),
                new SqlFunctionTranslatorV(sqlExpressionFactory),
                new SqlFunctionTranslatorT(sqlExpressionFactory),
                new SqlFunctionTranslatorB(sqlExpressionFactory),
                new SqlFunctionTranslatorQ(sqlExpressionFactory),
                new SqlFunctionTranslatorE(sqlExpressionFactory),
                new SqlFunctionTranslatorG(sqlExpressionFactory),
                new SqlFunctionTranslatorLl(sqlExpressionFactory),
                new SqlFunctionTranslatorLy(sqlExpressionFactory),
                new SqlFunctionTranslatorZ(sqlExpressionFactory),
            };

            // AddTranslators places these fifteen ahead of the built-in translators, and the
            // provider uses the first non-null translation. They therefore take precedence over
            // any default that handles the same method.
            AddTranslators(translators);
        }
    }
}
