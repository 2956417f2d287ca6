/*
 * Plain pair of ints with internal fields and value semantics.
 */
namespace QueryEngine {
	internal struct IntPair {
		internal int First;
		internal int Second;
	}
}
