/*
 * Evaluates the expression in the first parameter through WuE.h(...).T(null) and ignores the
 * attribute values; it implements only Yx, and its OB takes an array rather than overriding one.
 */
using System;
using rro150C;
using WanEA;

namespace rro150C {
	// String Formatter
	internal class WQV : Yx {
		public string jD() {
			string myFormatString = "<rsb:info title='[rss:attr | expr(expression)]' desc='Evaluates the mathematical expression.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='expression' desc='The expression.'/><output desc='The value of the expression.'/></rsb:info>";
			return myFormatString;
		} // end jD

		public string OB(string[] av, string[] p) {
			if(p.Length < 1)
				throw new CodedException(WIS.Px(this), "You must set one parameter.");
			string expr = p[0];
			if(WIS.dl(expr))
				return expr;
			try {
				return (WuE.h(expr).T(null));
			} catch(Wur eee) {
				// When W() is positive, the message adds the expression between WIS.cgj markers
				// and a caret after W()-1 spaces; a W() of 3 puts two spaces before the "^".
				String errorStr = "Invalid expression syntax.";
				if(eee.W() > 0) {
					errorStr+=WIS.cgj+expr+WIS.cgj;
					for (int i=0; i < eee.W() - 1; i++) {
						errorStr+=" ";
					} // end for
					errorStr+="^";
				} // end if
				throw new WIx(errorStr);
			} // end try
		} // end OB
	} // end class
} // end namespace
