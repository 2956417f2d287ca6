using System;
using EvdeFen.ODBCm;

namespace reo150Q {
	/// <summary>
	/// Performs the desired Email ADO operation, after first setting up the connection.
	/// </summary>
	class THw : xO, Lp {


		/// <summary>
		/// The operation being executed
		/// </summary>
		public string S;

		/// <summary>
		/// The command to create an underlying ADO command
		/// </summary>
		public xO Q;

		/// <summary>
		/// The operation being performed
		/// </summary>
		public string o;

		/// <summary>
		/// The underlying connection protocol
		/// </summary>
		public string y;

		/// <summary>
		/// The reference to the MelmeTro Context
		/// </summary>
		public TgS A;

		/// <summary>
		/// Returns the XML meta information for this procedure in the form of an XML string
		/// </summary>
		/// <returns>The XML meta information for this procedure in the form of an XML string</returns>
		public string WB() {
			TRj insertInfo = new TRj();
			insertInfo.Oy("<rsb:info                     desc='Performs the desired Email ADO operation, after first setting up the connection.'>");
			insertInfo.Oy("<input name='*'               desc='Inputs may vary for various operations.' />");
			insertInfo.Oy("<output name='id'             desc='Id of the returned entity.' />");
			insertInfo.Oy("<output name='*'              desc='Entities may be returned with many values.' />");
			insertInfo.Oy("</rsb:info>");
			string retStr = insertInfo.ToString();
			return retStr;
		}

		/// <summary>
		/// Executes the procedure once the connections and procedures are set up
		/// Sets up the UID ADO for the desired procedure
		/// </summary>
		/// <param name="rsCtx">The reference to the MelmeTro Context</param>
		public void eV(TgS rsCtx) {
			// The context is kept in A because the subclass hooks Of and Ox, and the ec callback,
			// read inputs and emit rows through it.
			A = rsCtx;

			//output variables received from connection object
			Twg cm = A.dO();

			//copies all attributes entered on the command
			Tqg.Sg(A.de(), cm, false);

			//sets attributes from the connection
			THU.m(A, cm);

			//set member variables
			S = Tqg.Qw(cm.GetAttr("Operation"), "");

			//maps the operation to the underlying procedure
			if (TRn.m(S, "imapGetPart")) {
				// An empty Operation leaves Q null, so no underlying command runs and a subclass
				// must pick one in Of. Any other unknown name throws.
				Q = new TbA();
			} else if (TRn.m(S, "popGetPart")) {
				Q = new TbT();
			} else if (TRn.m(S, "imapConnect")) {
				Q = new Tbp();
			} else if (TRn.m(S, "imapDisconnect")) {
				Q = new Tbq();
			} else if (TRn.m(S, "popConnect")) {
				Q = new TLe();
			} else if (TRn.m(S, "popDisconnect")) {
				Q = new Tbn();
			} else if (!S.Equals("")) {
				// Operation names are compared with TRn.m, while the empty check here uses exact
				// Equals.
				throw Tbx.D("AdoCore", "The operation {0} has not been mapped.", S);
			}

			o = Tqg.Qw(cm.GetAttr("Action"), "");

			// A protocol is mandatory, because subclasses branch on y to choose between IMAP and
			// POP behaviour.
			if (!Tqg.Tb(cm.GetAttr("protocol"))) {
				y = cm.GetAttr("protocol");
			} else {
				throw Tbx.D("AdoCore", "You must specify the protocol to be used, either IMAP or POP.");
			}

			//sets attributes from the inputs
			Of(cm);

			// Only a chosen command is run. ec is then called back with each output.
			if (Q != null) {
				A.nA(Q, cm, this);
			}
		}

		/// <summary>
		/// Handles output processing
		/// </summary>
		/// <param name="cm">The attributes that make up the response of the operation.</param>
		public void ec(Twg cm) {
			//set attributes from the melmetro command
			Ox(cm);

			// For popGetPart, part:size and part:filename are renamed to size and filename, and
			// part:id and part:contenttype are dropped, so callers see plain column names.
			if (S.Equals("popGetPart")) {

				if (!Tqg.Tb(cm.GetAttr("part:id"))) {
					cm.ClearAttrs("part:id");
				}

				if (!Tqg.Tb(cm.GetAttr("part:contenttype"))) {
					cm.ClearAttrs("part:contenttype");
				}

				if (!Tqg.Tb(cm.GetAttr("part:size"))) {
					cm.SetAttr("size", cm.GetAttr("part:size"));
					cm.ClearAttrs("part:size");
				}

				if (!Tqg.Tb(cm.GetAttr("part:filename"))) {
					cm.SetAttr("filename", cm.GetAttr("part:filename"));
					cm.ClearAttrs("part:filename");
				}

				if (!Tqg.Tb("body")) {
					cm.ClearAttrs("pop:body");
				}
			}

			// Emits the current attributes as one result row. This must stay last so all renaming
			// is already applied.
			this.A.dx();
		}

		/// <summary>
		/// Transforms the ADO outputs into the MelmeTro outputs
		/// </summary>
		/// <param name="cm">The attributes of the operation's output</param>
		protected internal virtual void Ox(Twg cm) {
			//general

		}

		/// <summary>
		/// Transforms the MelmeTro inputs into the ADO inputs
		/// </summary>
		/// <param name="cm">The attributes of the operation's input</param>
		protected internal virtual void Of(Twg cm) {
			//general
		}
	}
}
