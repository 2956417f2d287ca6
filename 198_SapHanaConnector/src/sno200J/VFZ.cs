/*
 * Writes a request into a buffer. The constructor writes a header with the session's id, the
 * packet count and zeroed remaining fields. G appends numbered segments. K runs after all parts
 * are written to patch in the lengths and the segment count.
 */
namespace sno200J{
internal sealed class VFZ
{
	private readonly long sessionId;
	private readonly int packetCount;
	private readonly VeV  connection;
	private VVH   buffer = null;
	private VFZ (VVH output, VeV  session) {
		this.connection = session;
		this.sessionId = session.v();
		this.packetCount = session.A();
		this.buffer = output;
		this.writeHeader();
		return;
	}
	public static VFZ m (VeV  session, VVH output) {
		VFZ  request = new VFZ(output, session);
		return request;
	}
	private void writeHeader () {
		VFs.S(this.buffer, this.sessionId);
		VFs.o(this.buffer, this.packetCount);
		VFs.h((VVm)this.buffer, 0);
		VFs.h((VVm)this.buffer, 0);
		VFs.u(this.buffer, 0);
		VFs.R(this.buffer, 0);
		VFs.S(this.buffer, (long) 0);
		VFs.f(this.buffer, 0);
		return;
	}
	public void K () {
		int  end = this.buffer.lx();
		int  remaining = end;
		remaining -= 32;
		byte[]  data = this.buffer.lH();
		// K walks every part in order and writes, at offset 12 of that part's header, the number
		// of bytes still following it. For example, with end 132, one segment and one part of size
		// 76, remaining goes 100, then 76, then 0, and the value is written at 132-0-76+12=68,
		// right after the 32+24 header bytes.
		for (int  segmentIndex = 0; segmentIndex < this.segments.pM(); segmentIndex++) {
			VeI  segment = this.segments.Ba(segmentIndex);
			remaining -= 24;
			for (int  partIndex = 0; partIndex < segment.h(); partIndex++) {
				VVB  part = segment.D(partIndex);
				remaining -= part.u();
				int  offset = end;
				offset = (offset - remaining);
				offset = (offset - part.u());
				offset = (offset + 12);
				VFs.A(data, offset, remaining);
			}
		}
		VFs.j(data, 12, end - 32);
		VFs.j(data, 16, end - 32);
		VFs.i(data, 20, this.segments.pM());
		return;
	}
	public VeI G (int kind) {
		int  count = this.segments.pM();
		VeI  segment = new VeI(count + 1, kind, this.buffer);
		this.segments.Add(segment);
		// Kinds 65, 66, 77 and 82 get no context parts. Other kinds get a one-time part while
		// connection.f() is true, after which P(false) clears it.
		bool  needsContext = kind != 65 && (kind != 66 && (kind != 77 && !(kind == 82)));
		VeI  result;
		if (!needsContext) {
			result = segment;
		} else {
			int  key;
			if (this.connection.f()) {
				key = Nm.j(this.connection.X(), 1);
				segment.h(key, this.connection.D().M, this.connection.D().d, key, this.connection.D().M, this.connection.D().d);
				this.connection.P(false);
			}
			if (this.connection.h() != null)
				segment.n(this.connection.h());
			result = segment;
		}
		return result;
	}
	private uFR<VeI>  segments = new uFR<VeI>();
}//end of class VFZ
}//end of namespace sno200J
