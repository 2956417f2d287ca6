using rro150C;
using WanEA;

namespace rro150C {
	// Directory Formatter
	internal class WNg : WNx {
	} // end class
} // end namespace
