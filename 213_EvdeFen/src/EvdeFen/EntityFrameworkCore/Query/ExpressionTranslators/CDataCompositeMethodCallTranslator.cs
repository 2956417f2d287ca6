using System.Linq;
using Dto.TypeMappings;
using Microsoft.EntityFrameworkCore.Query;
using Microsoft.EntityFrameworkCore.Storage;

namespace EvdeFen.EntityFrameworkCore.Query.ExpressionTranslators
{
    /// <summary>
    ///     <para>
    ///         This API supports the Entity Framework Core infrastructure and is not intended to be used
    ///         directly from your code. This API may change or be removed in future releases.
    ///     </para>
    ///     <para>
    ///         The service lifetime is <see cref="ServiceLifetime.Singleton" />. This means a single instance
    ///         is used by many <see cref="Microsoft.EntityFrameworkCore.DbContext" /> instances. The implementation must be thread-safe.
    ///         This service cannot depend on services registered as <see cref="ServiceLifetime.Scoped" />.
    ///     </para>
    /// </summary>
    public class CDataCompositeMethodCallTranslator : RelationalMethodCallTranslatorProvider
    {
        /// <summary>
        /// Member and method translators are singletons, so these must be thread-safe and must not
        /// depend on scoped services.
        /// </summary>
        public CDataCompositeMethodCallTranslator(RelationalMethodCallTranslatorProviderDependencies dependencies)
            : base(dependencies)
        {
            var sqlExpressionFactory = dependencies.SqlExpressionFactory;

            // These are added on top of the base relational translators.
            AddTranslators(new IMethodCallTranslator[]
            {
                new MethodCallTranslatorO(sqlExpressionFactory),
                new MethodCallTranslatorA(sqlExpressionFactory),
                new MethodCallTranslatorB(sqlExpressionFactory),
                new MethodCallTranslatorC(sqlExpressionFactory),
                new MethodCallTranslatorN(sqlExpressionFactory),
                new MethodCallTranslatorL(sqlExpressionFactory),
                new MethodCallTranslatorH(sqlExpressionFactory),
                new MethodCallTranslatorM(sqlExpressionFactory),
                new MethodCallTranslatorK(sqlExpressionFactory),
                new MethodCallTranslatorQ(sqlExpressionFactory),
                new MethodCallTranslatorY(sqlExpressionFactory),
                new MethodCallTranslatorU(sqlExpressionFactory),
                new MethodCallTranslatorP(sqlExpressionFactory),
                new MethodCallTranslatorE(sqlExpressionFactory),
                new MethodCallTranslatorD(sqlExpressionFactory),
            });
        }
    }
}
