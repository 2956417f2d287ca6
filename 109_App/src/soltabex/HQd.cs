using System;

namespace soltabex {
	/**
	 * The code that handles error and log messages.
	 */
	internal sealed class HQd {

		internal HQd(HTQ _st) {
			this._st = _st ;
		}

		/// <summary>
		/// Logs with an empty source.
		/// </summary>
		public void l(string _aString , System.Exception _anErr) {
			U( "" , _aString , _anErr) ;
		}

		/**
		 * Append the _st trace along with the message and the exception. This does
		 * the actual processing..
		 * @param _source The _source for this error, "" if unknown.
		 * @param _aString a string.
		 * @param _anErr an exception.
		 */
		public void U(string _source , string _aString , System.Exception _anErr) {
			string _aMes = "";
			if(_aString != null) {
				_aMes = _aMes + _aString + " \n";
			}
			/**
			 * The ODS exit does not have to be reported.
			 */
			if(_anErr is HOk) {
				return;
			}
			if(_anErr is HOM) {
				HOM _tm = (HOM) _anErr;
				// HOM adds E() on a new line after its code and text. HOu logs only its code and
				// text.
				_aMes = _aMes + _tm.v() + ": " + _tm.p() + " \n" + _tm.E();
			} else if(_anErr is HOu) {
				HOu _tu = (HOu) _anErr;
				_aMes = _aMes + _tu.v() + ": " + _tu.p();
			} else {
				_aMes += Hwe.m(_anErr) ;
			}
			k(_source , "error" , _aMes) ;
		}

		public void k(string _source , string _logType , string _message) {
			// A null or empty message writes nothing.
			if(_message == null || _message.Length <= 0) {
				return;
			}
			// Normalises script paths. Backslashes become slashes, and the path gets a "~/"
			// prefix, for example "\s\a.rsb" becomes "~/s/a.rsb". A source already starting with
			// "~" is kept.
			if(new HTB(_source).q()) {
				_source = Hdi.mX(_source);
				_source = _source.Replace("\\" , "/" );
				if(_source.StartsWith("/")) {
					_source = "~" + _source;
				}
				if(_source.StartsWith("~") == false) {
					_source = "~/" + _source;
				}
			}
			Hvs _logEntry = new Hvs();
			_logEntry.he("script" , _source) ;
			_logEntry.he("type" , _logType) ;
			_logEntry.he("message" , _message) ;
			_logEntry.he("timestamp" , H()) ;
			// Without a sink the entry is built and then dropped.
			if (_st != null) {
				_st.p("log", _logEntry, null);
			}
		}

		public static string H() {
			string _currTimestamp = new Hix().sa("yyyy-MM-dd'T'HH:mm:ss.fff zzzz") ;
			return _currTimestamp;
		}

		/**
		 * The line separator for the system.
		 */
		public static string G = HuB.cin;
		private HTQ _st = null ;
	}
}
