/*
 * Exposes logging as an item named _log. Setting info, error or warning, in any case, sends the
 * text at that level to the logger taken from H.bkh and keeps it, so reading the same name returns
 * the last text sent. Other names read as null.
 */
using System;

namespace dxo150O {
	internal sealed class LfV : LVh {
		public static string K = "_log";
		internal LOT M = null;
		internal LOW H = null;
		internal string O = "";
		internal string N = "";
		internal string I = "";

		public LfV(LOW context) : base() {
			g = K;
			H = context;
		}

		/// <summary>
		/// Returns this instance, so a filtered view shares the stored texts.
		/// </summary>
		public override LVs vo(string filter, bool option){
			LVs self = this;
			return self;
		}

		public override string vC(string name, bool option){
			string value;
			bool isInfo = name.ToLower().Equals("info");
			if(isInfo) {
				value = O;
			}
			else {
				bool isError = name.ToLower().Equals("error");
				if(isError) {
					value = N;
				}
				else {
					bool isWarning = name.ToLower().Equals("warning");
					if(isWarning) {
						value = I;
					}
					else {
						value = null;
					}
				}
			}
			return value;
		}

		public override void vS(string name, string value) {
			// The logger is fetched on the first set and fetched again while it stays null. While
			// it is null nothing is logged or stored, so reads keep returning the empty string.
			// Unknown names are ignored.
			bool noLogger = (M == null);
			if(noLogger) {
				M = H.bkh;
			}
			bool hasLogger = (M != null);
			if(hasLogger) {
				bool isInfo = name.ToLower().Equals("info");
				if(isInfo) {
					O = value;
					M.k(H.I.L, "info", value);
				} else {
					bool isError = name.ToLower().Equals("error");
					if(isError) {
						N = value;
						M.k(H.I.L, "error", value);
					} else {
						bool isWarning = name.ToLower().Equals("warning");
						if(isWarning) {
							I = value;
							M.k(H.I.L, "warning", value);
						}
					}
				}
			}
		}

		public override LGY ve(string filter, bool option) {
			LGY names = new LGY();
			names.Add("error");
			names.Add("info");
			names.Add("warning");
			LGY result = names;
			return result;
		}
	}
}
