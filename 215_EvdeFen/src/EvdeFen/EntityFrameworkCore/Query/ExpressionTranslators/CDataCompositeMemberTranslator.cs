/*
 * Member translator provider that adds four translators from the Annotations namespace to those of
 * the relational base provider, all built on the SQL expression factory taken from its
 * dependencies.
 */
using Microsoft.EntityFrameworkCore.Query;
using Annotations;

namespace EvdeFen.EntityFrameworkCore.Query.ExpressionTranslators
{
    public class CDataCompositeMemberTranslator : RelationalMemberTranslatorProvider
    {
        public CDataCompositeMemberTranslator(RelationalMemberTranslatorProviderDependencies dependencies) : base(dependencies)
        {

            var sqlExpressionFactory = dependencies.SqlExpressionFactory;

            // Each translator gets the same factory instance from the dependencies.
            AddTranslators(
                new IMemberTranslator[]
                {
                    new StringLengthTranslator(sqlExpressionFactory),
                    new DateTimePartTranslator(sqlExpressionFactory),
                    new DateTimeMemberTranslator(sqlExpressionFactory),
                    new DateConversionTranslator(sqlExpressionFactory)
                }
            );
        }
    }
}
