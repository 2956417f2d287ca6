using rro150C;
using WanEA;

namespace rro150C {
	// Directory Formatter
	internal class WNM : WNB {
	} // end class
} // end namespace
