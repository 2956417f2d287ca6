/*
 * Fluent builder handed to the UseSendGrid callbacks. UseEnhancedSql goes through WithOption,
 * which copies the stored SendGridOptionsExtension, applies the change to the copy and writes the
 * copy back to the options builder.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace EvdeFen.EntityFrameworkCore.SendGrid.Infrastructure.Internal
{
    public class SendGridDbContextOptionsBuilder : RelationalDbContextOptionsBuilder<SendGridDbContextOptionsBuilder, SendGridOptionsExtension>
    {
        public SendGridDbContextOptionsBuilder(DbContextOptionsBuilder optionsBuilder)
            : base(optionsBuilder)
        {
        }

        public virtual SendGridDbContextOptionsBuilder UseEnhancedSql(bool enhancedSql = true)
        {
            return WithOption(e => e.WithSupportEnhancedSql(enhancedSql));
        }
    }
}
