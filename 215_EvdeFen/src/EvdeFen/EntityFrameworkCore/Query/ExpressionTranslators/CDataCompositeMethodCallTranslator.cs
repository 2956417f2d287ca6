/*
 * Registers this provider's method-call translators with EF's relational translator provider, so
 * method calls in LINQ queries can be turned into SQL expressions alongside the built-in
 * relational translations.
 */
using Microsoft.EntityFrameworkCore.Query;
using Annotations;

namespace EvdeFen.EntityFrameworkCore.Query.ExpressionTranslators
{
    public class CDataCompositeMethodCallTranslator : RelationalMethodCallTranslatorProvider
    {
        public CDataCompositeMethodCallTranslator(RelationalMethodCallTranslatorProviderDependencies dependencies) : base(dependencies)
        {
            // Every translator gets the same SqlExpressionFactory from the dependencies and uses
            // it to build SQL nodes.
            ISqlExpressionFactory sqlExpressionFactory = dependencies.SqlExpressionFactory;

            IMethodCallTranslator[] array = new IMethodCallTranslator[15]
            {
                new MethodCallTranslator01(sqlExpressionFactory),
                new MethodCallTranslator02(sqlExpressionFactory),
                new MethodCallTranslator03(sqlExpressionFactory),
                new MethodCallTranslator04(sqlExpressionFactory),
                new MethodCallTranslator05(sqlExpressionFactory),
                new MethodCallTranslator06(sqlExpressionFactory),
                new MethodCallTranslator07(sqlExpressionFactory),
                new MethodCallTranslator08(sqlExpressionFactory),
                new MethodCallTranslator09(sqlExpressionFactory),
                new MethodCallTranslator10(sqlExpressionFactory),
                new MethodCallTranslator11(sqlExpressionFactory),
                new MethodCallTranslator12(sqlExpressionFactory),
                new MethodCallTranslator13(sqlExpressionFactory),
                new MethodCallTranslator14(sqlExpressionFactory),
                new MethodCallTranslator15(sqlExpressionFactory)
            };
            // AddTranslators places these fifteen ahead of the base class's built-in translators;
            // they are tried in array order and the first non-null translation wins.
            AddTranslators(array);
        }
    }
}
