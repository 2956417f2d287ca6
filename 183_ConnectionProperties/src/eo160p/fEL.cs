/*
 * Abstract fEq subclass; constructor forwards name and parent, OB returns null.
 */
using System.Data.Common;


namespace eo160p {
  internal abstract class fEL : fEq, fEB, fEf {

    public fEL(string name, fEB parent) : base(name, parent) {}

	protected override fhn OB(){

		fhn result = null;

		return result;
	}
  }
}
