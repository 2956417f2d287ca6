using System;
using rro150C;
using WanEA;

namespace rro150C {
	// Math Formatter
	internal class WQc : WQj {
	} // end class
} // end namespace
