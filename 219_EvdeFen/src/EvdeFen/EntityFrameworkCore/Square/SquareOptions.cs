/*
 * Singleton options that keep the enhanced-SQL flag for the service provider. Initialize copies it
 * from the context options, and Validate throws if a later context's options disagree.
 */
using System;
using EvdeFen.EntityFrameworkCore.Square.Infrastructure.Internal;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace EvdeFen.EntityFrameworkCore.Square
{
    public class SquareOptions : ISquareOptions
    {
        #region Public parameters

        public bool SupportEnhancedSql { get; private set; }

        public void Initialize(IDbContextOptions options)
        {
            var squareOption = (options.FindExtension<SquareOptionsExtension>() ?? new SquareOptionsExtension());

            // A missing extension and an unset flag both count as true.
            SupportEnhancedSql = squareOption.SupportEnhancedSql ?? true;
        }

        public void Validate(IDbContextOptions options)
        {
            var squareOption = (options.FindExtension<SquareOptionsExtension>() ?? new SquareOptionsExtension());

            // Compared with the same default as Initialize, so a missing extension still matches a
            // stored true.
            if (SupportEnhancedSql != (squareOption.SupportEnhancedSql ?? true))
                throw new InvalidOperationException("Singleton SquareOptions has been modified");
        }

        #endregion
    }
}
