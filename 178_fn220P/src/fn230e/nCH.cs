/*
 * Wraps a base nCV built from two objects and keeps an nCn. Most methods hand their text to
 * base.t; several first run it through S into a fresh nCI, and some then make that nCI the only
 * entry of gq(). Method n only reports whether S accepts the text.
 */
namespace fn230e {
	internal sealed class nCH : nCV {
		private nCn source;

		public nCH(object first, object second, nCn source) : base(first, second) {
			this.source = source;
		}

		public void t(string text) {
			base.t(text);
			gB();
		}

		public void B(string text) {
			// If S throws, gq() is never cleared, so its old contents stay.
			try {
				nCI parsed = new nCI();
				this.S("", text, "", parsed);
				this.gq().Clear();
				this.gq().Add(parsed);
			} finally {
			}
			base.t(text);
			this.gX();
		}

		public bool n(string text) {
			nCI parsed = new nCI();
			bool result;
			try {
				this.S("", text, "", parsed);
				result = true;
			} catch (lVC) {
				result = false;
			}
			return result;
		}

		public void q(string text) {
			base.t(text);
			bool more;
			// gA runs at least once, then repeats while the count from nyk's S is above zero.
			do {
				this.gA();
				more = ((nyk)this).S(this.gP()) > 0;
			} while (more);
		}

		public void m(string text, string value) {
			base.t(text);
			this.m(value);
		}

		public void D(string text) {
			// Goes through this class's t, so gB also runs.
			this.t(text);
		}

		public void X(string text, string value) {
			nCI parsed = new nCI();
			this.S("", text, "", parsed);
			parsed.eg(value);
			this.gq().Clear();
			this.gq().Add(parsed);
			base.t(text);
			this.gU();
		}

		public void v(string text, string value) {
			base.t(text);
			this.O(true);
			this.j(value);
		}

		public void l(string text, string value) {
			nCI parsedText = new nCI();
			nCI parsedLeft = new nCI();
			TJk left = new TJk();
			TJk right = new TJk();
			// value is split into left and right; left is parsed, right goes to U unparsed.
			nQH.m(value, left, right, true);
			this.S("", text, "", parsedText);
			this.S("", left.D(), "", parsedLeft);
			base.t(text);
			this.G(parsedText.S());
			this.U(parsedLeft.S(), right.D());
		}
	}
}
