/*
 * Looks up parts of a parsed reply. Each public method asks for one kind code and casts the first
 * match to the class VFY.o builds for that code, or returns null when no segment holds that kind.
 */
namespace sno200J{
internal sealed class VFa
{
	public static VFF R (VFY  reply) {
		VVB  part = VFa.findPart(reply, 48);
		VFF  result = part != null ? ((VFF)part) : null;
		return result;
	}
	public static VFQ t (VFY  reply) {
		VVB  part = VFa.findPart(reply, 10);
		VFQ  result = part != null ? ((VFQ)part) : null;
		return result;
	}
	public static VFV y (VFY  reply) {
		VVB  part = VFa.findPart(reply, 47);
		VFV  result = part != null ? ((VFV)part) : null;
		return result;
	}
	public static VFO c (VFY  reply) {
		VVB  part = VFa.findPart(reply, 39);
		VFO  result = part != null ? ((VFO)part) : null;
		return result;
	}
	public static VFp X (VFY  reply) {
		VVB  part = VFa.findPart(reply, 12);
		VFp  result = part != null ? ((VFp)part) : null;
		return result;
	}
	public static VFe S (VFY  reply) {
		VVB  part = VFa.findPart(reply, 13);
		VFe  result = part != null ? ((VFe)part) : null;
		return result;
	}
	public static VFX K (VFY  reply) {
		VVB  part = VFa.findPart(reply, 5);
		VFX  result = part != null ? ((VFX)part) : null;
		return result;
	}
	/// <summary>
	/// Segments are searched in read order and the first segment containing the kind wins, so a
	/// later part of the same kind is never returned.
	/// </summary>
	private static VVB findPart (VFY  reply, int  kind) {
		using (RJD<VFt>  segments = reply.dfu.X()) {
			while (segments.MoveNext()) {
				VFt  segment = segments.Current;
				VVB  part = segment.S(kind);
				if (part != null)
					return part;
			}
		}
		return null;
	}
}//end of class VFa
}//end of namespace sno200J
