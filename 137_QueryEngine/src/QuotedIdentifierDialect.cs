/*
 * Starts from the base quoting options, sets ? through e, turns two flags off, and sets the
 * backtick pattern `{0}` through g.
 */
using EvdeFen.Raldebex.System.IO;
using EvdeFen.Raldebex.System.Data;
using EvdeFen.Raldebex.System.Data.Common;
using EvdeFen.Raldebex;
using EvdeFen.Raldebex.System;
using uip4;
using dxX0P;
using d55;
using EvdeFen.Raldebex.System.Reflection;
namespace QueryEngine {
	internal class QuotedIdentifierDialect : DialectBase {
		// Methods
		public override ReplParamTemplate GetQuotingOptions() {
			ReplParamTemplate options = base.GetQuotingOptions();
			options.e("?");
			options.O(false);
			options.x(false);
			options.g("`{0}`");
			ReplParamTemplate result = options;
			return result;
		}
	}
}
