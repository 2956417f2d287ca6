using rro150C;
using WanEA;

namespace rro150C {
	// Directory Formatter
	internal class WNS : WNt {
	} // end class
} // end namespace
