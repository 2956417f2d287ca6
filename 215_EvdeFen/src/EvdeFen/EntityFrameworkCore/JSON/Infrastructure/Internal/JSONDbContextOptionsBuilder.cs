/*
 * Gives the JSON provider's UseJSON callback a fluent builder whose settings are stored on the
 * JSONOptionsExtension held in the context options.
 */
using EvdeFen.EntityFrameworkCore.JSON;
using EvdeFen.EntityFrameworkCore.JSON.Infrastructure.Internal;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace EvdeFen.EntityFrameworkCore.JSON.Infrastructure.Internal
{
	public class JSONDbContextOptionsBuilder : RelationalDbContextOptionsBuilder<JSONDbContextOptionsBuilder, JSONOptionsExtension>
	{
		public JSONDbContextOptionsBuilder(DbContextOptionsBuilder optionsBuilder)
			: base(optionsBuilder)
		{ }

		public virtual JSONDbContextOptionsBuilder UseEnhancedSql(bool enhancedSql = true)
		{
			// WithOption puts an updated copy of the extension back into the options instead of
			// changing the current one.
			return WithOption(e => e.WithSupportEnhancedSql(enhancedSql));
		}
	}
}
