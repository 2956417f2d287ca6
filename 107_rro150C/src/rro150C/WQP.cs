using rro150C;
using WanEA;

namespace rro150C {
	// Path Formatter
	internal class WQP : WQE {
	} // end class
} // end namespace
