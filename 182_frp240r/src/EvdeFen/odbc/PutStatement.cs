/*
 * A PUT command that adds its keyword and the AUTO_COMPRESS, SOURCE_COMPRESSION and OVERWRITE
 * options to the base parsing of file, stage and PARALLEL. AG sets the defaults to compressing,
 * AUTO_DETECT and no overwrite.
 */
namespace evdefen.odbc {
	internal class PutStatement : FileCommandStatement {

		public static readonly string t = "PUT";
		public static readonly string q = "AUTO_DETECT";
		public static readonly string x = "NONE";
		public static readonly string e = "AUTO_COMPRESS";
		public static readonly string g = "SOURCE_COMPRESSION";

		private bool autoCompress;
		private string sourceCompression;
		private bool overwrite;

		private PutStatement(string stage, string stagePath, int parallel, string filePath) : base(stage, stagePath, parallel, filePath) {
		}

		public PutStatement(string text) : base(text) {
		}

		protected internal override void AG() {
			autoCompress = true;
			sourceCompression = q;
			overwrite = false;
		}

		/// <summary>
		/// The leading PUT token is consumed with true, so the next token becomes the file path.
		/// </summary>
		protected internal override bool DT(string token) {
			return cJ.DE(token, t) || base.DT(token);
		}

		protected internal override bool TA(string name, string value) {
			if (cJ.DE(name, e)) {
				autoCompress = cJ.DN(cJ.Ws(value, ";"), true);
			} else if (cJ.DE(name, g)) {
				sourceCompression = cJ.Ws(value, ";");
			} else if (cJ.DE(name, FileCommandStatement.w)) {
				overwrite = cJ.DN(cJ.Ws(value, ";"), false);
			} else {
				// PARALLEL is handled in the base class, and any other name returns false, which
				// ends option parsing.
				return base.TA(name, value);
			}
			return true;
		}

		public override object CT() {
			PutStatement copy = new PutStatement(vA(), ve(), u(), j());
			copy.autoCompress = autoCompress;
			copy.sourceCompression = sourceCompression;
			copy.overwrite = overwrite;
			return copy;
		}

		public override bool vp() {
			return overwrite;
		}

		public bool O() {
			return autoCompress;
		}

		public string d() {
			return sourceCompression;
		}
	}
}
