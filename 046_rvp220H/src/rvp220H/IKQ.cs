/*
 * Runs an operation around a set of transforms. Xc stores the context in k, and e then picks the
 * operation (from "_op" unless one is already set) and creates the registered transforms that
 * belong to it. Each transform gets ZG before ivt runs the inner operation and ZE after it. Of
 * offers an item to the transforms in order and, if none handles it, optionally copies it to the
 * output item and calls k.sk(). Xc must set k first, because e, ivt and Of all read it.
 */
using System;

namespace rvp220H
{
	internal partial class IKQ : ell, eCP
	{
	protected internal CWh k;
	private ell innerOperation;

	/// <summary>
	/// Registered transforms are keyed by id: transformTypes gives the type to construct and
	/// transformOperations the operation it belongs to, and e walks transformIds to look up both.
	/// </summary>
	private Cdl<int, System.Type> transformTypes = new Cdl<int, System.Type>();
	private Cdl<int, IKQ.rQ> transformOperations = new Cdl<int, IKQ.rQ>();
	private ICS<int> transformIds = new ICS<int>();
	/// <summary>
	/// None means no operation is chosen yet, so e reads "_op"; a value already set through A is
	/// kept.
	/// </summary>
	private IKQ.rQ operation = IKQ.rQ.None;
	/// <summary>
	/// Holds the transform instances for the current operation in the order e added them, and Of
	/// visits them in that order.
	/// </summary>
	private eKe<Igr> transforms = new eKe<Igr>();
	private bool copyItemToOutput = false;

	public IKQ()
	{
	}

	public virtual void Xc(CWh context)
	{
		k = context;
		this.e();
		ICM<Igr> iterator = transforms.l();
		try
		{
			while (iterator.MoveNext())
			{
				iterator.Current.ZG(k);
			}
		}
		finally
		{
			if (iterator != null)
			{
				((System.IDisposable)iterator).Dispose();
			}
		}
		ivt();
		iterator = transforms.l();
		try
		{
			while (iterator.MoveNext())
			{
				iterator.Current.ZE(context);
			}
		}
		finally
		{
			if (iterator != null)
			{
				((System.IDisposable)iterator).Dispose();
			}
		}
	}

	public virtual void ivt()
	{
		// The base class has nothing to run without an inner operation, so subclasses must
		// override ivt, as IKr does.
		if (this.innerOperation == null)
		{
			throw IKu.g("You must override this method.", new object[0]);
		}
		k.tB(this.innerOperation, k.sL(), (eCP)this);
	}

	public void Of(IlW item)
	{
		bool handled = false;
		ICM<Igr> iterator = transforms.l();
		try
		{
			while (iterator.MoveNext())
			{
				Igr transform = iterator.Current;
				transform.ZB(item);
				// A transform acts only if ivN is true after it has seen the item through ZB. ivh
				// marks the item as handled, and ivc stops later transforms from seeing it. For
				// example, if T1 has ivN true and ivh false, and T2 has ivN true and ivh true,
				// both run Zd and the default output below is skipped.
				if (transform.ivN())
				{
					transform.Zd(item);
					if (transform.ivh())
					{
						handled = true;
					}
					if (transform.ivc())
					{
						break;
					}
				}
			}
		}
		finally
		{
			if (iterator != null)
			{
				((System.IDisposable)iterator).Dispose();
			}
		}
		if (!handled)
		{
			if (this.copyItemToOutput)
			{
				IKW.S(item, k.sU());
			}
			k.sk();
		}
	}

	public void e()
	{
		if (operation == IKQ.rQ.None)
		{
			A(k.sL().jE("_op"));
		}
		foreach (int id in transformIds)
		{
			// An id is added only if its operation matches, the operation is allowed, and no
			// object of exactly that type is already present, so a second call to e adds no
			// duplicates.
			bool add = transformOperations.P(id).Equals(operation) && IsTransformAllowed(operation) && !IKW.o(transforms.T(), transformTypes.P(id));
			if (add)
			{
				transforms.Add((Igr) IKW.H(transformTypes.P(id)));
			}
		}
		this.copyItemToOutput = ShP.yO(k.jp("copyitemtooutputitem"), false);
	}

	private bool IsTransformAllowed(IKQ.rQ type)
	{
		bool allowed;
		if (type == IKQ.rQ.Select)
		{
			// Select transforms are left out whenever SoS.A(k) is true; every other operation is
			// allowed.
			allowed = !SoS.A(k);
		}
		else
		{
			allowed = true;
		}
		return allowed;
	}

	public void A(string op)
	{
		if (ShP.DA(op, "select", true))
		{
			operation = IKQ.rQ.Select;
		}
		else if (ShP.DA(op, "insert", true))
		{
			operation = IKQ.rQ.Insert;
		}
		else if (ShP.DA(op, "update", true))
		{
			operation = IKQ.rQ.Update;
		}
		else if (ShP.DA(op, "listviews", true))
		{
			operation = IKQ.rQ.ListViews;
		}
		else if (ShP.DA(op, "listtables", true))
		{
			operation = IKQ.rQ.ListTables;
		}
		else if (ShP.DA(op, "listcolumns", true))
		{
			operation = IKQ.rQ.ListColumns;
		}
		else
		{
			operation = IKQ.rQ.None;
		}
	}

	public string XL()
	{
		string text = "";
		return text;
	}
	}
}
