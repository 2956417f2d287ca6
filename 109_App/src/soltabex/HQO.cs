using System;
using System.Text.RegularExpressions;

namespace soltabex {

	/**
	 * Matches the component with the literal value identified by the 'value'
	 * attribute using one of the 'exact', 'glob' or 'regex' matching schemes
	 * identified by the 'type' attribute.
	 */
	internal sealed class HQO : HOs, HOe {

		/**
		 * Matches the component with the literal value identified by the 'value'
		 * attribute using one of the 'exact', 'glob' or 'regex' matching schemes
		 * identified by the 'type' attribute.
		 *
		 * @param _rsCtxt The context of this execution.
		 * @throws RSBException if there is an error while exec'ing this command.
		 * @see rsb.runtime.RSBElement#sexec(rsb.runtime.RSBContext)
		 */
		public void MB(HLC _rsCtxt) {
			_rsCtxt.H() ;
			_rsCtxt.wd(_relElement.cgg);
			/**
			 * Get the value and pattern from the context.
			 */
			bool _matchSucceeded = false;
			string _matchWith = this._value.Y(_rsCtxt) ;
			string _matchPattern = this._pattern.Y(_rsCtxt) ;
			switch(_fipDs) {
				/**
				 * Exact Match. This is a straight-forward string comparison.
				 */
				case _defFip:
					if(_matchPattern.Equals(_matchWith)) {
						_matchSucceeded = true;
					}
				break;
				/**
				 * Glob Match.
				 */
				case _globFip:
					if(HiB.l(_matchWith, _matchPattern)) {
						_matchSucceeded = true;
					}
				break;
				/**
				 * Regex Match.
				 */
				case _regexFip:
					// The regex is compiled once and rebuilt only when the pattern reports p().
					// Match is unanchored, so "b" matches "abc".
					if (_aCompiledPattern == null || _pattern.p())
						_aCompiledPattern = new Regex(_matchPattern);

					Match _match = _aCompiledPattern.Match(_matchWith);
					if(_match.Success) {
						_matchSucceeded = true;
					}
				break;
			}

			/**
			 * Invoke the children if the objects matched and return.
			 */
			if(_matchSucceeded) {
				HTG _hc = _relElement.d();
				for(HTF _enum = _hc.l(); _enum.MP(); ) {
					HwB _element = (HwB) _enum.MQ() ;
					HOs _RSBElement = (HOs) _element.e;
					if(_RSBElement != null) {
						_RSBElement.MB(_rsCtxt);
					}
				}
			} else if(_else != null) {
				_else.MB(_rsCtxt);
			}
		}
		/**
		 * Implements the 'metadata' interface.
		 */
		public void My(HwB _aCmd) {
			if(_aCmd.e is Hvi) {
				_relElement.j(_aCmd);
				_else = (Hvi) _aCmd.e;
			}
		}


		/// <summary>
		/// Unknown attributes throw. Value and pattern are required. Type defaults to "exact" and
		/// must equal exact, glob or regex exactly.
		/// </summary>
		public HQO(HwB _bri) {
			_relElement = _bri;
			_else = null;
			int _idx = 0;
			for(HTF _lce = _relElement.l.l(); _lce.MP(); ) {
				Hwj _ace = (Hwj) _lce.MQ() ;
				string _attrName = _ace.N() ;
				string _attrVal = _ace.g() ;
				if(Hex.W(_attrName, "pattern")) {
					this._pattern = new HvP(_attrVal , _relElement);
				} else if(Hex.W(_attrName, "type")) {
					_matchType = _attrVal;
				}
				else if(Hex.W(_attrName, "value")) {
					this._value = new HvP(_attrVal , _relElement);
				} else {
					throw new HOM("rsb:match", "Unknown attribute " + _attrName + ".", _relElement);
				}
				_idx++ ;
			}
			if(_value == null || _pattern == null) {
				throw new HOM("rsb:match", "The attribute 'value' & 'pattern' must be specified for a rsb:match." , _relElement) ;
			}
			if(_matchType.Equals("exact")) {
				_fipDs = _defFip;
			} else if(_matchType.Equals("glob")) {
				_fipDs = _globFip;
			} else if(_matchType.Equals("regex")) {
				_fipDs = _regexFip;
			} else {
				throw new HOM("rsb:match", "The attribute 'type' can only be 'exact', 'glob' or 'regex'.", _relElement);
			}
		}

		private const int _defFip = 0;
		private const int _globFip = 1;
		private const int _regexFip = 2;

		/**
		 * The first element after this element that implements the RSBMetadata interface.
		 */
		private HOs _else;
		private HwB _relElement;
		private HvP _pattern;
		private Regex _aCompiledPattern;
		private HvP _value;
		private int _fipDs = 0;
		private string _matchType = "exact";
	}
}
