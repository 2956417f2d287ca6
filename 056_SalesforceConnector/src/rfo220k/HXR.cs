/*
 * Declares an empty internal class with no members, state or behaviour.
 */
namespace rfo220k {
	internal class HXR {
	}
}
