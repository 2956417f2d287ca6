/*
 * Method call translator provider that, at construction, registers fifteen extra translators with
 * its relational base. Each of them gets the same SQL expression factory, taken from the
 * dependencies, so the SQL they produce uses the provider's type mappings and factory. No other
 * behaviour of the base provider is changed.
 */
using Annotations;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Query;

namespace EvdeFen.EntityFrameworkCore.Query.ExpressionTranslators {
  public class CDataCompositeMethodCallTranslator : RelationalMethodCallTranslatorProvider {
    public CDataCompositeMethodCallTranslator(RelationalMethodCallTranslatorProviderDependencies dependencies)
    : base(dependencies) {
      // Read once here so that a single factory instance is shared by all fifteen translators.
      var sqlExpressionFactory = dependencies.SqlExpressionFactory;

      // In EF Core's relational provider, translators added this way are tried before the built-in
      // ones, and the first translator that returns a non-null result wins.
      AddTranslators(
        new IMethodCallTranslator[]
        {

          new ExpressionFactoryCallTranslator01(sqlExpressionFactory),
          new ExpressionFactoryCallTranslator02(sqlExpressionFactory),
          new ExpressionFactoryCallTranslator03(sqlExpressionFactory),
          new ExpressionFactoryCallTranslator04(sqlExpressionFactory),
          new ExpressionFactoryCallTranslator05(sqlExpressionFactory),
          new ExpressionFactoryCallTranslator06(sqlExpressionFactory),
          new ExpressionFactoryCallTranslator07(sqlExpressionFactory),
          new ExpressionFactoryCallTranslator08(sqlExpressionFactory),
          new ExpressionFactoryCallTranslator09(sqlExpressionFactory),
          new ExpressionFactoryCallTranslator10(sqlExpressionFactory),
          new ExpressionFactoryCallTranslator11(sqlExpressionFactory),
          new ExpressionFactoryCallTranslator12(sqlExpressionFactory),
          new ExpressionFactoryCallTranslator13(sqlExpressionFactory),
          new ExpressionFactoryCallTranslator14(sqlExpressionFactory),
          new ExpressionFactoryCallTranslator15(sqlExpressionFactory),
        });
    }
  }
}
