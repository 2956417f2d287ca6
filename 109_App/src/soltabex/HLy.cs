/*
 * Builds the runtime handler for a parsed element. p reads the element name, creates the matching
 * handler class, stores it in the element's e field and lets a parent handler that implements HOe
 * take note of it. An element that already has a handler returns null, so calling p again on the
 * same element, as HLk's constructor does for its parent, builds nothing new. Names without the
 * "rsb:" prefix, or that match no known keyword, raise HOM.
 */
using System;

namespace soltabex {
	internal sealed class HLy {

		internal static byte[] Cm;

		public static HOs p(HwB _relElement) {
			HOs _RSBElement = null ;
			// _name drives the keyword match below, while the prefix check and its error text use
			// g().
			string _name = _relElement.I() ;

			if(_relElement.e != null) {
				return null ;
			}

			if(_relElement.g().StartsWith("rsb:") == false) {
				throw new HOM("rsb:parse", "Could not recognize the keyword '" + _relElement.g() + "'. Please verify the keyword name." , _relElement) ;
			}

			/*
			 * Try to create the specific elements depending upon their name
			 */
			if(Hex.W(_name , "info")) {
				// Each branch maps one keyword, or a group of aliases, to its handler. The shared
				// groups are: select and switch; equal and equals; exist, exists and notnull;
				// notexist, notexists and null; notequal and notequals; validate and assert.
				_RSBElement = new HLP(_relElement) ;
			} else if(Hex.W(_name , "set")) {
				_RSBElement = new HQk(_relElement) ;
			} else if(Hex.W(_name , "setc")) {
				_RSBElement = new HQz(_relElement) ;
			} else if(Hex.W(_name , "setm")) {
				_RSBElement = new HTs(_relElement) ;
			} else if(Hex.W(_name , "call")) {
				_RSBElement = new HOR(_relElement) ;
			} else if(Hex.W(_name , "check")) {
				_RSBElement = new HLO(_relElement) ;
			} else if(Hex.W(_name , "enum")) {
				_RSBElement = new Hvj(_relElement) ;
			} else if(Hex.W(_name , "first")) {
				_RSBElement = new Hvy(_relElement) ;
			} else if(Hex.W(_name , "last")) {
				_RSBElement = new HLk(_relElement) ;
			} else if(Hex.W(_name , "unset")) {
				_RSBElement = new HTa(_relElement) ;
			} else if(Hex.W(_name , "restrict")) {
				_RSBElement = new HQu(_relElement) ;
			} else if(Hex.W(_name , "include")) {
				_RSBElement = new HLw(_relElement) ;
			} else if(Hex.W(_name , "includec")) {
				_RSBElement = new HLR(_relElement) ;
			} else if(Hex.W(_name , "map")) {
				_RSBElement = new HQa(_relElement) ;
			} else if(Hex.W(_name , "cache")) {
				_RSBElement = new HOQ(_relElement) ;
			} else if(Hex.W(_name , "select") || Hex.W(_name , "switch")) {
				_RSBElement = new HQy(_relElement) ;
			} else if(Hex.W(_name , "case")) {
				_RSBElement = new HQN(_relElement) ;
			} else if(Hex.W(_name , "render")) {
				_RSBElement = new HQB(_relElement) ;
			} else if(Hex.W(_name , "else")) {
				_RSBElement = new Hvi(_relElement) ;
			} else if(Hex.W(_name , "equal") || Hex.W(_name , "equals")) {
				_RSBElement = new HLv(_relElement) ;
			} else if(Hex.W(_name , "exist") || Hex.W(_name , "exists") || Hex.W(_name , "notnull")) {
				_RSBElement = new HLL(_relElement) ;
			} else if(Hex.W(_name , "notexist") || Hex.W(_name , "notexists") || Hex.W(_name , "null")) {
				_RSBElement = new HLT(_relElement) ;
			} else if(Hex.W(_name , "notequal") || Hex.W(_name , "notequals")) {
				_RSBElement = new HLQ(_relElement) ;
			} else if(Hex.W(_name , "if")) {
				_RSBElement = new HLa(_relElement) ;
			} else if(Hex.W(_name , "throw")) {
				_RSBElement = new HTH(_relElement) ;
			} else if(Hex.W(_name , "finally")) {
				_RSBElement = new HvF(_relElement) ;
			} else if(Hex.W(_name , "pipe")) {
				_RSBElement = new HQi(_relElement) ;
			} else if(Hex.W(_name , "try")) {
				_RSBElement = new HTd(_relElement) ;
			} else if(Hex.W(_name , "print")) {
				_RSBElement = new HQP(_relElement) ;
			} else if(Hex.W(_name , "catch")) {
				_RSBElement = new HOw(_relElement) ;
			} else if(Hex.W(_name , "break")) {
				_RSBElement = new HOH(_relElement) ;
			} else if(Hex.W(_name , "push")) {
				// push becomes a call handler marked with f(true) when any attribute name begins
				// with "op" in any letter case, such as op or OpName; otherwise it becomes HQj.
				// The loop stops at the first such attribute.
				bool _calledWith = false;
				for(HTF _enum = _relElement.l.l() ; _enum.MP() ;) {
					Hwj _arg = (Hwj)_enum.MQ() ;
					string _argName = _arg.N() ;
					if(_argName.ToLower().StartsWith("op")) {
						_calledWith = true;
						break;
					}
				}
				if(_calledWith == true) {
					HOR _callCmd = new HOR(_relElement) ;
					_callCmd.f(true) ;
					_RSBElement = _callCmd ;
				} else {
					_RSBElement = new HQj(_relElement) ;
				}
			} else if(Hex.W(_name , "match")) {
				_RSBElement = new HQO(_relElement) ;
			} else if(Hex.W(_name , "continue")) {
				_RSBElement = new HOB(_relElement) ;
			} else if(Hex.W(_name , "default")) {
				_RSBElement = new HQF(_relElement) ;
			} else if(Hex.W(_name , "script")) {
				_RSBElement = new HOi(_relElement) ;
			} else if(Hex.W(_name , "connector")) {
				_RSBElement = new HOx(_relElement) ;
			} else if(Hex.W(_name , "import")) {
				_RSBElement = new HLe(_relElement) ;
			} else if(Hex.W(_name , "validate") || Hex.W(_name , "assert")) {
				_RSBElement = new HTO(_relElement) ;
			} else {
				// A prefixed name that matches no branch ends parsing here, naming the keyword in
				// the message.
				throw new HOM("rsb:parse", "Could not recognize the keyword '" + _name + "'. Please verify the keyword name." , _relElement) ;
			}
			/*
			 * Set the _metadata of the element ...
			 */
			_relElement.e = _RSBElement;
			// The handler is stored before the parent is told, so the parent can read the child's
			// e. For example, HQO's My sees an Hvi here and takes an rsb:else inside rsb:match as
			// that match's else branch.
			if(_relElement.v() != null && _relElement.v().e is HOe) {
				((HOe)_relElement.v().e).My(_relElement) ;
			}
			return _RSBElement;
		}
	}
}
