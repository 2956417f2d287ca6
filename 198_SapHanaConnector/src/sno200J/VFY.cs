/*
 * Reads one reply message. The constructor consumes a 32-byte header. Each call to o reads one
 * part, builds it by its kind code and appends it to the current segment, opening a new segment in
 * dfu when needed. o returns false once the reader stops reporting data or the last segment is
 * full, and y repeats o until then. The setters supply the auth method, the method map and the
 * columns that later parts need.
 */
using System;
namespace sno200J{
internal sealed class VFY
{
	private readonly VVc  reader;
	private readonly VVp  header;
	private VFt                                currentSegment;
	private VVB                                lastPart;
	private VeG                                authMethod;
	private RuO<string, VeG>                   authMethods;
	private VRY                                options;
	private VFc[]                              columns;
	private uFR<upJ>  warnings = null;
	public void c (VeG value) {
		this.authMethod = value;
		return;
	}
	public void m (RuO<string, VeG> value) {
		this.authMethods = value;
		return;
	}
	public void v (VRY value) {
		this.options = value;
		return;
	}
	public void S (VFc[] value) {
		this.columns = value;
		return;
	}
	public VFY (VVc input) {
		this.reader = input;
		byte[]  data = this.reader.IV(32);
		this.header = VVp.R(data, 0, data.Length);
		return;
	}
	public bool o () {
		int  kind;
		VVB  part;
		VFu  error;
		bool  isError;
		if (!this.reader.lk())
			return false;
		if (this.currentSegment == null || (this.currentSegment.F.pM() == this.currentSegment.t && this.dfu.pM() < this.header.I)) {
			this.currentSegment = VFt.y(this.reader);
			this.dfu.Add(this.currentSegment);
		}
		if (this.currentSegment.F.pM() == this.currentSegment.t)
			return false;
		kind = this.reader.lC();
		part = null;
		switch (kind) {
		case 5:
			part = new VFX(this.reader, this.columns);
			part.ls();
			break;
		case 13:
			part = new VFe(this.reader);
			part.ls();
			break;
		case 39:
			part = new VFO(this.reader);
			part.ls();
			break;
		case 48:
			part = new VFF(this.reader);
			part.ls();
			// Column metadata from this part replaces the value set through S and is used to parse
			// any later kind 5 parts.
			this.columns = ((VFF)part).v();
			break;
		case 47:
			part = new VFV(this.reader);
			part.ls();
			break;
		case 6:
			error = new VFu(this.reader);
			error.ls();
			// A nonzero R aborts the read with the part's message. Zero keeps the part and records
			// its message as a warning.
			isError = error.R() != 0;
			if (!isError) {
				if (this.warnings == null)
					this.warnings = new uFR<upJ>();
				this.warnings.Add(new upJ(error.f()));
			} else {
				throw new System.Exception(error.f());
			}
			part = error;
			break;
		case 33:
			if (this.authMethod != null)
				part = new VVa(this.reader, this.authMethod);
			else
				part = new VVt(this.reader, this.authMethods);
			part.ls();
			break;
		case 42:
			part = new VVZ(this.reader);
			part.ls();
			break;
		case 15:
			part = new VFI(this.reader);
			part.ls();
			break;
		case 10:
			part = new VFQ(this.reader);
			part.ls();
			break;
		case 12:
			part = new VFp(this.reader);
			part.ls();
			break;
		case 64:
			part = new VFJ(this.reader);
			part.ls();
			break;
		case 67:
			part = new VVY(this.reader);
			part.ls();
			break;
		default:
			throw new System.Exception("no support part kind " + kind);
		}
		this.currentSegment.F.Add(part);
		this.lastPart = part;
		return true;
	}
	public void L () {
		while (this.reader.lk()) {
			this.reader.lC();
		}
		if (((object)this.reader) is VVG) {
			((VVG)(object)this.reader).lV();
		}
		return;
	}
	public VVB W () {
		return this.lastPart;
	}
	public VVp u () {
		return this.header;
	}
	public void y () {
		while (this.o()) {
		}
		return;
	}
	public uFR<upJ> Q () {
		return this.warnings;
	}
	public readonly uFR<VFt>  dfu = new uFR<VFt>();
}//end of class VFY
}//end of namespace sno200J
