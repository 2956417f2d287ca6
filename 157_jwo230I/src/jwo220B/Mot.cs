/*
 * Validates the connection and, when Mra.e accepts it, hands token actions to the matching class:
 * authorization URL to Mor, access token to MoC, refresh to MfM. Other action names do nothing.
 */
using System;
using EvdeFen.ODBCm.Base;
using EvdeFen.ODBCm.Exceptions;

namespace jwo220B
{

	internal class Mot : MoD, Vf, ha
	{

		//////////////////////////////////////////////////////////////////////
		// Interface methods
		////////////////////////////////////////////////////////////////////// 
		public void Ux(JGI method) {
			initialize(method, true);
			_method = method;

			// operationName wins over Action when set; lowercasing makes matching
			// case-insensitive.
			_actionname = tx.hB(method.aM("operationName")) ? method.aM("Action") : method.aM("operationName");
			_actionname = _actionname.ToLower();

			if (!Mra.e(_conn)) return;

			if (_actionname.Equals("getoauthauthorizationurl")) {
				method.tr(new Mor(), _log);
			} else if (_actionname.Equals("getoauthaccesstoken")) {
				method.tr(new MoC(), _log);
			} else if (_actionname.Equals("refreshoauthaccesstoken")) {
				method.tr(new MfM(), _log);
			}
		}

		public void DN(JID log) {
			// Relies on Ux having stored _method first.
			_method.NZ();
		}

		public string Dh() {
			string ret = null;
			return ret;
		}

		internal String _actionname;
		internal JGI _method;

	}
}
