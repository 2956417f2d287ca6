/*
 * Holds the whitespace, line-ending, logging and progress settings for the classes built on it and
 * exposes them as string-keyed properties through Gc. Progress reports are scaled into a sub-range
 * and passed to the overridable Oj. Log messages go to pXO only when their level is within the
 * configured one. Setting Transform splits TransformOptions into type, argument and extra parts,
 * runs the input through a Wme configured with the current flags, and returns the text left in the
 * shared buffer M.
 */
using EvdeFen.AmazonDynamoDB;

namespace dds240O {
	internal class Wkd : Wkg, WkO {
		protected internal bool hlf;
		protected internal bool hlg;
		protected internal bool I;
		protected internal bool T;
		protected internal bool hlh;
		protected internal bool hli;
		protected internal int hlj;
		protected internal long G;
		protected internal int hlk;
		protected internal int hll;
		protected internal int hlm;

		public virtual void pXO(string message) {
		}

		public virtual void Oj(long bytes, int percent, int eventType, bool[] cancel) {
		}

		public bool k() {
			return hlf;
		}

		public void w(bool value) {
			hlf = value;
		}

		public bool o() {
			return hlg;
		}

		public void C(bool value) {
			hlg = value;
		}

		public bool pXq() {
			return I;
		}

		public void n(bool value) {
			I = value;
		}

		public bool pXW() {
			return hlh;
		}

		public void s(bool value) {
			hlh = value;
		}

		public bool pXe() {
			return T;
		}

		public void pXH(bool value) {
			T = value;
		}

		public bool pXG() {
			return hli;
		}

		public void pXp(bool value) {
			hli = value;
		}

		public int pXc() {
			return hlj;
		}

		public void a(int value) {
			hlj = value;
		}

		public long pXb() {
			return G;
		}

		public void ptf(long value) {
			G = value;
		}

		public int pXN() {
			return hll;
		}

		public void ptI(int value) {
			hll = value;
		}

		public int pXA() {
			return hlm;
		}

		public void ptz(int value) {
			hlm = value;
		}

		/// <summary>
		/// ppG sets the level to 1, so messages of level 0 or 1 are logged and level 2 is dropped
		/// until LogLevel is raised.
		/// </summary>
		public void cz(string message, int level) {
			if (level <= hlj) {
				pXO(message);
			}
		}

		/// <summary>
		/// Maps a percentage within one step onto the overall range: with rangeStart 20, rangeEnd
		/// 60 and percent 50, the value reported is 20 + 40 * 50 / 100 = 40. Multiplying before
		/// dividing keeps precision in integer math.
		/// </summary>
		public void pX(long bytes, int rangeStart, int rangeEnd, int percent, int eventType, bool[] cancel) {
			G = bytes;
			hll = rangeStart;
			hlm = rangeEnd;
			hlk = hll + (hlm - hll) * percent / 100;
			Oj(G, hlk, eventType, cancel);
		}

		public void KX(int percent, int eventType, bool[] cancel) {
			hlk = percent;
			Oj(G, hlk, eventType, cancel);
		}

		/// <summary>
		/// Reuses the percentage last set by pX or KX and does not store the byte count in G.
		/// </summary>
		public void KO(long bytes, int eventType, bool[] cancel) {
			Oj(bytes, hlk, eventType, cancel);
		}

		public void pXt(string value) {
			n(value);
		}

		public string pXy() {
			return ((WkL)this).P();
		}

		public void pXX(string value) {
			((WkL)this).R(value);
		}

		private void WriteTransformed(string value, string transformType, string transformArg, string transformExtra, WLk output) {
			d(value, transformType, transformArg, transformExtra, output);
		}

		public void d(string value, string transformType, string transformArg, string transformExtra, WLk output) {
			// The value takes the transform.R path only when U reports under 256 and P(value, "<",
			// 0) is negative; otherwise transform.m is called with true.
			bool isPlain = ((Ozk)this).U(value) < 256 && P(value, "<", 0) < 0;
			Wme transform = new Wme();
			transform.l(transformType, transformArg, hlf, hlg, transformExtra);
			if (isPlain) {
				transform.R(value);
			}
			else {
				transform.m(value, true);
			}
			output.J(transform.k());
		}

		public override void ppG() {
			base.ppG();
			hlf = false;
			hlg = true;
			I = false;
			hlh = false;
			hli = false;
			T = false;
			hlj = 1;
			G = 0L;
			hlk = 0;
			hll = 0;
			hlm = 0;
			((Wkt)this).R((WkO)this);
		}

		public virtual void F() {
		}

		private void ReadTransformOptions(WLk transformType, WLk transformArg, WLk transformExtra) {
			IIk parts = new IIk();
			transformType.h();
			transformArg.h();
			// For the options "a,b,c", the type is a, the argument b and the extra c; parts that
			// are missing leave their buffers unchanged, and a list with no parts throws error
			// 602.
			d(A.R(), ",", parts);
			if (parts.x() == 0) {
				throw new WIk(602, "Transform type must not be empty");
			}
			transformType.J(parts.Y(0));
			if (parts.x() > 1) {
				transformArg.J(parts.Y(1));
			}
			if (parts.x() > 2) {
				transformExtra.J(parts.Y(2));
			}
		}

		public Wkd(object owner, object context) : base(owner, context) {
			try {
				ppG();
			} catch (WIk) {
			}
		}

		protected internal override string Gc(IWP request) {
			// Transform is handled only on a write; a read skips this branch and goes through the
			// other names to the base dispatcher.
			if (request.F("Transform") && !request.a()) {
				WLk transformType = new WLk();
				WLk transformArg = new WLk();
				WLk transformExtra = new WLk();
				ReadTransformOptions(transformType, transformArg, transformExtra);
				// A first part that is empty is rejected with the same 602 error.
				if (transformType.l() == 0) {
					throw new WIk(602, "Transform type must not be empty");
				}
				v(transformType.R(), transformType);
				WriteTransformed(request.d(), transformType.R(), transformArg.R(), transformExtra.R(), M);
				return M.R();
			}
			if (request.F("TransformOptions")) {
				if (request.a()) {
					return A.R();
				}
				A.J(request.d());
				return "";
			}
			if (request.F("LogLevel")) {
				if (request.a()) {
					return pXc().ToString();
				}
				a(request.s());
				return "";
			}
			if (request.F("PreserveWhitespace")) {
				if (request.a()) {
					return k().ToString();
				}
				w(request.R());
				return "";
			}
			if (request.F("NormalizeLineEndings")) {
				if (request.a()) {
					return o().ToString();
				}
				C(request.R());
				return "";
			}
			if (request.F("ReadFromProgressEvent")) {
				if (request.a()) {
					return pXq().ToString();
				}
				n(request.R());
				return "";
			}
			if (request.F("WriteToProgressEvent")) {
				if (request.a()) {
					return pXW().ToString();
				}
				s(request.R());
				return "";
			}
			return base.Gc(request);
		}
	}
}
