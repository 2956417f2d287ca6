/*
 * Passes the archive output calls through to the writer held in e. Finish closes the base first
 * and then e. SetTarget first writes out any pending cxe: the value goes to G and Y, is written
 * through e as a long, e.Y() is called, and cxe is reset before the new target is set.
 */
using EvdeFen.Raldebex.System.IO;
using EvdeFen.Raldebex.System.Data;
using EvdeFen.Raldebex.System.Data.Common;
using EvdeFen.Raldebex;
using EvdeFen.Raldebex.System;
using uip4;
using dks0W;
using gic;
using EvdeFen.Raldebex.System.Reflection;
namespace QueryEngine {
	internal sealed class WrappingOutputWriter : ArchiveReader, IArchiveOutput {
		// Methods
		public void SetFlag(bool value) {
			this.e.hf(value);
		}
		public void SetAutoFlush(bool value) {
			this.e.SetAutoFlush(value);
		}
		public override void Finish() {
			base.Finish();
			this.e.Finish();
		}
		public void SetTarget(EntryWriter target) {
			// A zero cxe means nothing is pending, so nothing is written before the switch.
			bool pending = this.cxe != 0L;
			if (pending) {
				this.G.n(this.cxe);
				this.Y.F(this.cxe);
				this.e.WriteLong(this.cxe);
				this.e.Y();
				this.cxe = 0L;
			}
			this.e.SetTarget(target);
		}
		public void Write(byte[] buffer, int offset, int count) {
			this.e.Write(buffer, offset, count);
		}
		public void WriteByte(int value) {
			this.e.WriteByte(value);
		}
		public void Mark(int value) {
			this.e.hc(value);
		}
		public void Mark() {
			this.e.hc();
		}
		public void Flag() {
			this.e.hf();
		}
		public void WriteString(string value) {
			this.e.WriteString(value);
		}
		public void WriteLong(long value) {
			this.e.WriteLong(value);
		}
	}
}
