/*
 * Per-service-provider snapshot of the SendGrid settings, registered as a singleton and as
 * ISingletonOptions. Initialize reads SupportEnhancedSql once from the options, with a missing
 * extension or null flag counting as true. Validate throws when a later set of options disagrees
 * with that snapshot.
 */
using System;
using EvdeFen.EntityFrameworkCore.SendGrid.Infrastructure.Internal;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace EvdeFen.EntityFrameworkCore.SendGrid
{
    public class SendGridOptions : ISendGridOptions, ISingletonOptions
    {
        public bool SupportEnhancedSql { get; private set; }

        public void Initialize(IDbContextOptions options)
        {
            var optionsExtension = options.FindExtension<SendGridOptionsExtension>() ?? new SendGridOptionsExtension();
            SupportEnhancedSql = optionsExtension.SupportEnhancedSql ?? true;
        }

        public void Validate(IDbContextOptions options)
        {
            var optionsExtension = options.FindExtension<SendGridOptionsExtension>() ?? new SendGridOptionsExtension();

            // For example, a snapshot of true and a later context built with UseEnhancedSql(false)
            // gives true != false, so the exception is thrown.
            if (SupportEnhancedSql != (optionsExtension.SupportEnhancedSql ?? true))
            {
                throw new InvalidOperationException("Singleton SendGridOptions has been modified");
            }
        }
    }
}
