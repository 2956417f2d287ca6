using rro150C;
using WanEA;

namespace rro150C {
	// Directory Formatter
	internal class WNd : WQZ {
	} // end class
} // end namespace
