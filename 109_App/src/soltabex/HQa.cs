/*
 * Runs an rsb:map element, copying attribute values from the document named by 'from' into the one
 * named by 'to', following pairs of names written in the 'map' string. The constructor checks the
 * attributes once. On every run, MB resolves both documents, parses the map string into _extMap on
 * the first run or when _map.p() is true, and copies each pair through CopyValues. A pair whose
 * names contain '*' copies every matching attribute, and no pair may be handled after it.
 */
using System;

namespace soltabex {
	internal sealed class HQa : HOs {

		public HQa(HwB _relElement) {
			this._mapElement = _relElement;
			/**
			 * Set from, to and map.
			 */
			int _idx = 0;
			for(HTF _lce = _mapElement.l.l(); _lce.MP(); ) {
				Hwj _ace = (Hwj) _lce.MQ() ;
				string _attrName = _ace.N() ;
				string _attrVal = _ace.g() ;
				// Besides the exact names, any attribute starting with "in" counts as from and any
				// starting with "out" counts as to. A repeated attribute replaces the earlier one,
				// and any other name is rejected.
				if(_attrName.Equals("from") || _attrName.StartsWith("in")) {
					_from = new HvP(_attrVal , _mapElement);
				} else if(_attrName.Equals("to") || _attrName.StartsWith("out")) {
					_to = new HvP(_attrVal , _mapElement);
				} else if(_attrName.Equals("map")) {
					_map = new HvP(_attrVal , _mapElement);
				} else {
					throw new HOM("rsb:map", "Unknown attribute \"" + _attrName + "\".", _mapElement);
				}
				_idx++ ;
			}
			// All three expressions are required, so MB can evaluate them without null checks.
			if(_from == null || _to == null || _map == null) {
				throw new HOM("rsb:map", "The \"from\", \"to\" and \"map\" attributes must be specified.", _mapElement);
			}
		}
		public void MB(HLC _rsCtxt) {
			_rsCtxt.H() ;
			_rsCtxt.wd(_mapElement.cgg);
			/**
			 * Get the object on whose properties the map is to be performed.
			 */
			_doc = _rsCtxt.E(_from.Y(_rsCtxt));
			// A missing source document stops the run; the error text evaluates the from
			// expression a second time.
			if(_doc == null) {
				throw new HOM("rsb:map", "The input item " + _from.Y(_rsCtxt) + " could not be found." , _mapElement) ;
			}
			_outObj = _rsCtxt.wi(_to.Y(_rsCtxt));
			/**
			 * Build a table of the from names , so that we can manipulate the _doc
			 * accordingly.
			 */
			if(_mapStr == null || _map.p()) {
				_mapStr = _map.Y(_rsCtxt);
				_extMap = new HTz();
				string _fromName = null;
				string _tokenStr = "";
				int _PARSE_FROM = 1;
				int _PARSE_TO = 2;
				int _curParse = _PARSE_FROM;
				for(int _i = 0; _i < _mapStr.Length; _i++) {
					char _ch = _mapStr[_i] ;
					bool _isValChr = (_ch >= 'A' && _ch <= 'Z') || (_ch >= 'a' && _ch <= 'z') || (_ch >= '0' && _ch <= '9') || ":@#_*".IndexOf(_ch) != -1 ;
					if(_isValChr == true) {
						_tokenStr = _tokenStr + _ch;
					} else if(_tokenStr.Equals("") == false) {
						if(_curParse == _PARSE_FROM) {
							_curParse = _PARSE_TO;
							_fromName = _tokenStr.ToString();
							_tokenStr = "";
						} else {
							_curParse = _PARSE_FROM;
							_extMap.O(_fromName , _tokenStr);
							_tokenStr = "";
						}
					}
				}
				// An odd number of tokens leaves a pair without its second name and throws,
				// whether the last token is still pending or was already taken as a first name.
				if(_tokenStr.Equals("") == false) {
					if(_curParse != _PARSE_TO ) {
						throw new HOM("rsb:map", "Invalid map string.", _mapElement);
					}
					_extMap.O(_fromName , _tokenStr);
				} else if(_curParse == _PARSE_TO) {
					throw new HOM("rsb:map", "Invalid map string.", _mapElement);
				}
			}
			bool _isWC = false;
			for(HTF _fe = _extMap.H(); _fe.MP(); ) {
				// Once a wildcard pair has been copied, any further pair throws.
				if(_isWC) {
					throw new HOM("rsb:map", "The map can have only one mapping if an aggregate map " +
													"(foo:* -> bar:*) is used." , _mapElement) ;
				}
				string _inName = (string)_fe.MQ();
				string _outName = (string)_extMap.f(_inName);
				int _wildIn = _inName.IndexOf('*');
				int _wildOut = _outName.IndexOf('*');
				// Values are read from _doc under the right-hand name and written to _outObj under
				// the left-hand one. With '*' on the right, each name _doc.p returns for that
				// pattern is renamed by keeping the left name up to its '*' and the matched name
				// from the right '*' onward. For bar:* -> foo:* and a matched foo:id, Hex.C gives
				// "bar:", Hex.X gives "id", and the target is bar:id.
				if(_wildOut != -1) {
					_isWC = true;
					// A '*' on the right needs one on the left; a '*' only on the left goes to the
					// plain copy as written.
					if(_wildIn == -1) {
						throw new HOM("rsb;map", "If the source maps to more than one attribute, the destination cannot be a single attribute.", _mapElement);
					}
					HTG _wildPs = _doc.p(_outName);
					for(int _i = 0; _i < _wildPs.d(); _i++) {
						/**
						 * Get the out name.
						 */
						string _toPar = "";
						_toPar += Hex.C(_inName, 0, _wildIn);
						string _wc = (string)_wildPs.X(_i);
						_toPar += Hex.X(_wc, _wildOut);
						/**
						 * Restore from _doc to _out..
						 */
						CopyValues(_wc, _toPar , _doc, _outObj);
					}
				} else {
					CopyValues(_outName , _inName, _doc , _outObj);
				}
			}
		}
		private HvP _from;
		private HvP _map;
		/// <summary>
		/// Copies each value listed by st for the source name into _outObj under the target name
		/// with a one-based index suffix. For example, three values become bar:id#1, bar:id#2 and
		/// bar:id#3. When st returns null, nothing is written.
		/// </summary>
		private void CopyValues(string _inName, string _outName, Hvs _inDu, Hvs _outDu) {
			HTG _clone = _inDu.st(_inName , true);
			if((_clone == null)) {
				return;
			}
			HTG _values = new HTG();
			for(int _i = 0; _i < _clone.d(); _i++) {
				_values.Add(_clone.X(_i));
				_outObj.hG(_outName + "#" + (_i + 1), (string)_clone.X(_i));
			}
		}
		private HwB _mapElement;
		/**
		 * The DU to restore.
		 */
		internal Hvs _doc = null;
		/// <summary>
		/// _extMap and _mapStr keep the parsed map between runs, so later runs reuse the parsed
		/// pairs unless _map.p() is true.
		/// </summary>
		internal HTz _extMap = null;
		/**
		 * The restored map string from map.
		 */
		internal string _mapStr = null;
		/**
		 * The DU to map to.
		 */
		internal Hvs _outObj = null;
		private HvP _to;
	}
}
