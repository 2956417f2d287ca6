/*
 * Parses command text into a file path, a stage with optional sub-path and name=value options, and
 * leaves command keywords and extra options to subclasses through the DT, TA and AG hooks. The
 * text constructor sets parallel to 4, runs AG, passes positional tokens to DT and passes the rest
 * to TA in pairs. The four-value constructor only stores its arguments and runs neither AG nor
 * parsing.
 */
using System;

namespace evdefen.odbc {

	internal abstract class FileCommandStatement : JbN, OGJ {

		public static readonly string w = "OVERWRITE";
		public static readonly string S = "PARALLEL";

		private string stage;
		private string stagePath;
		private string filePath;
		private int parallel;

		protected internal abstract void AG();

		public abstract bool vp();

		public abstract override object CT();

		protected internal FileCommandStatement(string stage, string stagePath, int parallel, string filePath) : base(null) {
			this.stage = stage;
			this.stagePath = stagePath;
			this.filePath = filePath;
			this.parallel = parallel;
		}

		public FileCommandStatement(string text) : base(null) {
			parallel = 4;
			// AG runs inside the base constructor, before any derived constructor body, so
			// subclass defaults exist before parsing can change them through TA.
			this.AG();
			if (text != null) {
				this.parse(text);
			}
		}

		private void parse(string text) {
			OGz tokenizer = new OGz(text);
			// The body is empty because DT stores each token itself, and a false result ends the
			// positional phase.
			while (!tokenizer.AF() && DT(tokenizer.AJ())) {
			}
			parseOptions(new OHG(tokenizer.AQ()));
		}

		private void parseOptions(OHG options) {
			JMJ<string> tokens = new JMJ<string>();
			while (options.Dy()) {
				tokens.Add(options.W("= ;"));
			}
			// A name is at i and its value at i + 1. A trailing name with no value stops parsing,
			// and so does TA returning false. An exception from TA only skips that pair.
			for (int i = 0; i < tokens.Ty(); i += 2) {
				string name = tokens.XC(i);
				string value = i + 1 < tokens.Ty() ? tokens.XC(i + 1) : null;
				if (value == null) {
					return;
				}
				try {
					if (!this.TA(name, value)) {
						return;
					}
				} catch (Exception) {
				}
			}
		}

		protected internal virtual bool TA(string name, string value) {
			if (cJ.DE(name, S)) {
				parallel = cJ.Dm(cJ.Ws(value, ";"), 4);
				// A result below 1, such as 0 or -3, falls back to 4.
				if (parallel < 1) {
					parallel = 4;
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// While cJ.vm holds for filePath, the token becomes the file path and true is returned.
		/// The next token fills stage, after any leading '@' is removed, and it is split around its
		/// first '/' into stage and stagePath. That call and any later one return false.
		/// </summary>
		protected internal virtual bool DT(string token) {
			if (cJ.vm(filePath)) {
				filePath = token;
				return true;
			}
			if (cJ.vm(stage)) {
				if (token.StartsWith("@")) {
					token = OKV.u(token, 1);
				}
				int slash = token.IndexOf("/");
				if (slash >= 0) {
					stage = OKV.Y(token, 0, slash);
					stagePath = token.Length > slash ? OKV.u(token, slash + 1) : "";
				} else {
					stage = token;
					stagePath = "";
				}
			}
			return false;
		}

		protected internal virtual int Al() {
			return parallel;
		}

		public override void TA(Jir visitor) {
		}

		public string vA() {
			return stage;
		}

		public string ve() {
			return stagePath;
		}

		public string j() {
			return cJ.z(filePath, "file://", true) ? OKV.u(filePath, "file://".Length) : filePath;
		}

		public int u() {
			return this.Al();
		}

		public bool vv() {
			return parallel > 1;
		}
	}
}
