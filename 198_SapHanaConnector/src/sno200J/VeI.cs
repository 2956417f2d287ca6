/*
 * Writes one request segment into a shared output. The constructor writes a header at the current
 * position, holding a zero length and a zero part count. Each add method builds a part that writes
 * itself into the output, and the part is then recorded. m runs after the last part to patch the
 * length and the count into that header. VFZ.K later reads the recorded parts through h and D.
 */
namespace sno200J{
internal sealed class VeI
{
	private readonly int segmentNumber;
	private readonly int segmentKind;
	private readonly int messageType;
	private readonly int commit;
	private readonly int commandOptions;
	private readonly int start;
	private readonly VVs output;
	public VeI (int number, int type, VVs target) {
		this.segmentNumber = number;
		this.segmentKind = 1;
		this.messageType = type;
		// Only message types 2, 13 and 71 get commit 1 and command options 8. Every other type
		// gets 0 for both.
		bool  other = 2 != type && (13 != type && !(71 == type));
		if (!other) {
			this.commit = 1;
		} else {
			this.commit = 0;
		}
		other = 2 != type && (13 != type && !(71 == type));
		if (!other) {
			this.commandOptions = 8;
		} else {
			this.commandOptions = 0;
		}
		this.output = target;
		this.start = target.lx();
		this.writeHeader();
		return;
	}
	private void writeHeader () {
		VFs.o(this.output, 0);
		// start - 32 is the segment's offset past the 32-byte message header that VFZ writes
		// first.
		VFs.o(this.output, this.start - 32);
		VFs.u(this.output, 0);
		VFs.u(this.output, this.segmentNumber);
		VFs.R(this.output, this.segmentKind);
		VFs.R(this.output, this.messageType);
		VFs.R(this.output, this.commit);
		VFs.R(this.output, this.commandOptions);
		VFs.S(this.output, (long) 0);
		return;
	}
	public void W (string  text) {
		VVY  part = new VVY(text, this.output);
		part.lY();
		{
			parts.Add(part);
			part.h();
		}
		return;
	}
	public void h (string  user, string  data, RuO<string, VeG>  methods) {
		VVt  part = new VVt(this.output, user, data, methods);
		part.lY();
		{
			parts.Add(part);
			part.h();
		}
		return;
	}
	public void S (string  user, string  data, VeG  method) {
		VVa  part = new VVa(this.output, user, data, method);
		part.lY();
		{
			parts.Add(part);
			part.h();
		}
		return;
	}
	public void m (VRH  settings) {
		VVZ  part = new VVZ(this.output);
		// These are fixed option ids with their type codes. Only the value under id 45 comes from
		// the settings.
		part.A(44, 29, "2.2.6-8c722062a23edf49f36f1af73a5a2c5e70910ee2");
		part.A(45, 29, settings.A);
		part.A(46, 3, (object) 14);
		part.A(23, 3, (object) 7);
		part.A(15, 3, (object) 2);
		part.A(17, 3, (object) 5);
		part.A(42, 3, (object) 0);
		part.A(2, 28, (object) true);
		part.A(14, 28, (object) true);
		part.A(36, 28, (object) true);
		part.A(39, 28, (object) true);
		part.A(43, 28, (object) true);
		part.lY();
		{
			part.h();
			parts.Add(part);
		}
		return;
	}
	public void h (string  text) {
		VFR  part = new VFR(this.output, text);
		part.lY();
		{
			parts.Add(part);
			part.h();
		}
		return;
	}
	/// <summary>
	/// Unlike the other add methods, this one calls neither lY nor h, so the part is recorded
	/// exactly as given.
	/// </summary>
	public void E (VFD  part) {
		parts.Add(part);
		return;
	}
	public void W (object[]  values, VFG[]  types) {
		VFD  part = new VFD(this.output, types);
		part.c(values);
		part.lY();
		{
			parts.Add(part);
			part.h();
		}
		return;
	}
	public void u (byte[]  data) {
		VFQ  part = new VFQ(this.output, data);
		part.lY();
		{
			parts.Add(part);
			part.h();
		}
		return;
	}
	public void h (int  key, string  text, int  value, int  secondKey, string  secondText, int  secondValue) {
		VFk  part = new VFk(this.output);
		part.u(key);
		part.D(text);
		part.Q(value);
		part.R(secondKey);
		part.D(secondText);
		part.Q(secondValue);
		part.lY();
		{
			parts.Add(part);
			part.h();
		}
		return;
	}
	public void n (byte[]  data) {
		VFO  part = new VFO(this.output);
		part.dp(data);
		part.lY();
		{
			parts.Add(part);
			part.h();
		}
		return;
	}
	public void K (byte[]  data) {
		VFe  part = new VFe(this.output, data);
		part.lY();
		part.h();
		parts.Add(part);
		return;
	}
	public void P (int  value) {
		VFN  part = new VFN(this.output, value);
		part.lY();
		part.h();
		parts.Add(part);
		return;
	}
	public void o (uFR<string>  values) {
		VFW  part;
		// A null list adds no part.
		if (values == null)
			return;
		part = new VFW(this.output, values);
		part.lY();
		part.h();
		parts.Add(part);
		return;
	}
	/// <summary>
	/// The length is every byte written since start, including this header. For example, with start
	/// 32 and the output at 140, 108 is written at offset 32, and the part count goes to start+8.
	/// </summary>
	public void m () {
		byte[]  data = this.output.lH();
		int  length = this.output.lx();
		length = length - this.start;
		VFs.A(data, this.start, length);
		VFs.h(data, this.start + 8, parts.pM());
		return;
	}
	public VVB D (int  index) {
		VVB  part = parts.Ba(index);
		return part;
	}
	public int h () {
		return parts.pM();
	}
	private readonly uFR<VVB>  parts = new uFR<VVB>();
}//end of class VeI
}//end of namespace sno200J
