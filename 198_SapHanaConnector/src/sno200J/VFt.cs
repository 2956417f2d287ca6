/*
 * Holds one reply segment. y reads its header fields from the input and discards two values. F
 * collects the parts that VFY.o reads afterwards, until it holds t of them. S returns the first
 * part whose i() matches the kind.
 */
namespace sno200J{
internal sealed class VFt
{
	private VFt () {
	}
	public static VFt y (VVX input) {
		VFt  segment = new VFt();
		segment.r = VFH.o(input);
		segment.l = VFH.o(input);
		segment.t = VFH.h(input);
		segment.c = VFH.h(input);
		segment.b = VFH.W(input);
		VFH.W(input);
		segment.e = VFH.h(input);
		VFH.A(input);
		return segment;
	}
	public VVB S (int kind) {
		using (RJD<VVB>  parts = this.F.X()) {
			while (parts.MoveNext()) {
				VVB  part = parts.Current;
				if (kind == part.i())
					return part;
			}
		}
		return null;
	}
	public readonly uFR<VVB>  F = new uFR<VVB>();
	public int r;
	public int l;
	public int t;
	public int c;
	public int b;
	public int e;
}//end of class VFt
}//end of namespace sno200J
