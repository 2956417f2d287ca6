/*
 * Presents the context's current item collection as an LVs: every override looks up its target
 * with context.g() on each call and passes the arguments and the result through unchanged. Because
 * the target is never cached, a change to what context.g() returns is seen at once by later calls
 * through this wrapper. These overrides never touch the base LVs state, so the wrapper holds no
 * item data of its own.
 */
#region Imports

using dx150O;
using dtt150O;

#endregion

namespace dxo150O
{
internal sealed class LCG : LVs

{
	/// <summary>
	/// Kept for the object's lifetime and read by every forwarded call, so a null context makes
	/// each call fail.
	/// </summary>
	private LOW context = null;
	private string keySeparator = "_";

	public LCG(LOW context)
	{
		this.context = context;
	}

	/// <summary>
	/// Each forwarded method fetches the target again instead of storing it, so the wrapper follows
	/// whichever collection the context holds at that moment.
	/// </summary>
	public override void vB(string name, string value)
	{
		LVs target = context.g();
		target.vB(name, value);
	}

	public override void Hz(LVs source)
	{
		LVs target = context.g();
		target.Hz(source);
	}

	public override void vl(string name, string value)
	{
		LVs target = context.g();
		target.vl(name, value);
	}

	public override void nu(string name)
	{
		LVs target = context.g();
		target.nu(name);
	}

	public override void Ha()
	{
		LVs target = context.g();
		target.Ha();
	}

	public override LVs vo(string name, bool option)
	{
		LVs target = context.g();
		LVs result = target.vo(name, option);
		return result;
	}

	public override void vq(LVs source, bool option)
	{
		LVs target = context.g();
		target.vq(source, option);
	}

	public override string vC(string name, bool option)
	{
		LVs target = context.g();
		string result = target.vC(name, option);
		return result;
	}

	/// <summary>
	/// The option flag and index are passed through untouched, so their meaning comes from the
	/// target's implementation.
	/// </summary>
	public override string pe(string name, bool option, int index)
	{
		LVs target = context.g();
		string result = target.pe(name, option, index);
		return result;
	}

	public override int vD(string name, bool option)
	{
		LVs target = context.g();
		int result = target.vD(name, option);
		return result;
	}

	public override LGY vy(string name, bool option)
	{
		LVs target = context.g();
		LGY result = target.vy(name, option);
		return result;
	}

	public override string vX(string name, bool option)
	{
		LVs target = context.g();
		string result = target.vX(name, option);
		return result;
	}

	public override LGY HG()
	{
		LVs target = context.g();
		LGY result = target.HG();
		return result;
	}

	public override string nK(string name)
	{
		LVs target = context.g();
		string result = target.nK(name);
		return result;
	}

	public override LGA Hf()
	{
		LVs target = context.g();
		LGA result = target.Hf();
		return result;
	}

	public override LGY ve(string name, bool option)
	{
		LVs target = context.g();
		LGY result = target.ve(name, option);
		return result;
	}

	public override void vr(string name, string value)
	{
		LVs target = context.g();
		target.vr(name, value);
	}

	public override bool vj(string name, string value)
	{
		LVs target = context.g();
		bool result = target.vj(name, value);
		return result;
	}

	public override void vS(string name, string value)
	{
		LVs target = context.g();
		target.vS(name, value);
	}

	public override void vT(string name, string value)
	{
		LVs target = context.g();
		target.vT(name, value);
	}

	public override void vT(string name, LGY values)
	{
		LVs target = context.g();
		target.vT(name, values);
	}

	public override void np(LGY values)
	{
		LVs target = context.g();
		target.np(values);
	}
}
}
