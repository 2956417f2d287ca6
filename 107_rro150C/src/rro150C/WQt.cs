using rro150C;
using WanEA;

namespace rro150C {
	// Date Formatter
	internal class WQt : WQg {
	} // end class
} // end namespace
