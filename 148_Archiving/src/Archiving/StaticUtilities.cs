/*
 * Holds no members, and its private constructor blocks creation from outside the class.
 */
using Archiving;
namespace Archiving {
	class StaticUtilities {
		private StaticUtilities() {
		}
	}
}
