/*
 * Cursor that WgP builds when the axis is not vertical. Each position change or value write made
 * through the Wgi base is mirrored to the WqT so both stay on the same cell, and value reads come
 * from the WqT.
 */
namespace rxo200P
{
	class WgA : Wgi
	{
		WqT io;

		public WgA(WqT sheetIO, Wqs bounds){
			io = sheetIO;
			// The bounds fields are copied crosswise: M into i, i into M, h into v and v into h.
			// The cursor then starts at q.i and q.M.
			q.i = bounds.M;
			q.v = bounds.h;
			q.M = bounds.i;
			q.h = bounds.v;
			vD( q.i );
			vR( q.M );
		}
		
		public override bool vq() {
			bool moved = base.vq();
			// After the base moves, vM() goes to Oz and vC() to Oj. This is the same pairing vR
			// and vD use.
			io.Oz(vM());
			io.Oj(vC());
			bool result = moved;
			return result;
		}

		public override string va(string type) {
			string result = io.OS(type);
			return result;
		}

		public override string vL() {
			string result = io.vP();
			return result;
		}

		public override string vb() {
			string result = io.vG();
			return result;
		}

		public override void vD(int index) {
			base.vD(index);
			io.Oj(index);
		}

		public override void vR(int index) {
			base.vR(index);
			io.Oz(index);
		}

		public override void vP(string value)
		{
			base.vP(value);
			io.vf(value);
		}

		public override void vG(string value)
		{
			base.vG(value);
			io.vH(value);
		}

		public override void vE(string value) {
			base.vE(value);
			io.vw(value);
		}

		public override void Ea(int first, int second) {
			io.Gz(first, second);
		}

		public override void ED(int first, int second) {
			io.Gj(first, second);
		}

		public override void ER(int first, int second) {
			io.EH(first, second);
		}

		public override void EP(int first, int second) {
			io.Ef(first, second);
		}

		public override bool vK() {
			bool result = false;
			return result;
		}
	}
}
