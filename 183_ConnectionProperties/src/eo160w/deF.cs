/*
 * Abstract base that supplies fixed defaults: null from oF, int.MaxValue from oZ and uy, a new
 * array holding only itself from un, and false from uw.
 */
using System.Runtime.CompilerServices;

namespace eo160w {
internal abstract class deF : dew, deB, dek, del, deM {
	
	protected deF(string name, dek parent)
		: base(name, parent) {
	}

	public override string oF() {
		string result = null;
		return result;
	}

	public override int oZ() {
		int result = int.MaxValue;
		return result;
	}

	public override int uy() {
		int result = int.MaxValue;
		return result;
	}

	public override dek[] un() {
		dek[] result;
		result = new dek[1]
		{
			this
		};
		return result;
	}

	public virtual bool uw() {
		bool result = false;
		return result;
	}

	/// <summary>
	/// Ignores value, so uw keeps returning false unless a subclass overrides both.
	/// </summary>
	public virtual void Lj(bool value) {
	}
}
}
