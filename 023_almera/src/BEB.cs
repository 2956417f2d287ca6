/*
 * Parses the element's attributes into error code, message and details expressions, and when
 * executed evaluates them against the current context and throws a BYr built from them. Code is
 * mandatory, and unknown attribute names are rejected while parsing.
 */
namespace almera
{
	internal sealed class BEB : BYL
	{
		private Bas _code;
		private Bas _desc;
		private Bas _details;
		private BCT _element;
		
		public BEB(BCT elem)
		{
			_element = elem;
			BET it = _element.S.Fx();
			while (it.FS())
			{
				BCk attr = (BCk) it.FR();
				
				System.String strName = attr.t();
				System.String strVal = attr.P();
				if (strName.Equals("code"))
				{
					// code identifying the thrown error
					_code = new Bas(strVal, _element);
				}
				else if (strName.StartsWith("desc") || strName.StartsWith("mes"))
				{
					// error message
					_desc = new Bas(strVal, _element);
				}
				else if (strName.StartsWith("details"))
				{
					// details for the error message
					_details = new Bas(strVal, _element);
				}
				else
				{
					throw new BYr("rsb:throw", "Unknown attribute " + strName + ".", _element);
				}
			}
			// Only code is required. A missing message or details falls back to an empty-string
			// expression, so Fd can evaluate all three without null checks.
			if (_code == null)
			{
				throw new BYr("rsb:throw", "Attribute code must be specified.", _element);
			}
			if (_desc == null)
			{
				_desc = new Bas("", _element);
			}
			if (_details == null)
			{
				_details = new Bas("", _element);
			}
		}
		
		public void Fd(BdX ec)
		{
			ec.f();
			
			ec.vx(_element.bza);
			
			// The expressions are evaluated only at execution time, so the thrown code and message
			// reflect the context values at that moment.
			BYr error = new BYr(_code.A(ec), _desc.A(ec), _element);
			error.J(_details.A(ec));
			throw error;
		}
	}
}
