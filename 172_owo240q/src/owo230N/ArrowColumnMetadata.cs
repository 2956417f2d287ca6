/*
 * Plain holder of four integer fields and one string field, with no behavior.
 */
namespace owo230N {
internal class ArrowColumnMetadata {
	public int W;

	public int A;

	public int i;

	public string g;

	public int p;

	public ArrowColumnMetadata() {
	}
}
}
