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
    public class CDataCompositeMemberTranslator : RelationalMemberTranslatorProvider
    {
        public CDataCompositeMemberTranslator(RelationalMemberTranslatorProviderDependencies dependencies)
            : base(dependencies)
        {
            // Shared by all the member translators registered below.
            var sqlExpressionFactory = dependencies.SqlExpressionFactory;
            // These are added on top of the base relational member translators.
            AddTranslators(new IMemberTranslator[]
            {
                new MemberTranslatorV(sqlExpressionFactory),
                new MemberTranslatorX(sqlExpressionFactory),
                new MemberTranslatorR(sqlExpressionFactory),
                new MemberTranslatorB(sqlExpressionFactory),
            });
        }
    }
}
