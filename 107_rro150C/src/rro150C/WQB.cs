using rro150C;
using WanEA;

namespace rro150C {
	/// <summary>
	/// Has only an empty constructor and holds no state.
	/// </summary>
	internal class WQB {
		public WQB() {
		} // end WQB
	} // end class
} // end namespace
