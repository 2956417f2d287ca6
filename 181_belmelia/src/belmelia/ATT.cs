/*
 * ATT extends ATO with a stored resource index and a set of path-based operations; most of them
 * call base.c(path) before the base action they run. lS intercepts the "OneDriveResourceIndex"
 * setting: it reports the stored index as text when setting.D() is true, otherwise stores
 * setting.w(); other settings go to the base.
 */
namespace belmelia
{
    internal sealed class ATT : ATO
    {
	private ATr parent;
	private int resourceIndex;

	public ATT(object first, object second, ATr owner) : base(first, second)
	{
	    parent = owner;
	    // -1 means no index is stored, so c resolves the path instead.
	    resourceIndex = -1;
	}

	protected internal override string lS(IMe setting)
	{
	    string value;

	    if ( setting.i("OneDriveResourceIndex") ) {
		if ( setting.D() ) {
		    value = "" + resourceIndex;
		} else {
		    resourceIndex = setting.w();

		    value = "";
		}
	    } else {
		value = base.lS(setting);
	    }

	    return value;
	}

	public void h(string path)
	{
	    base.c(path);
	    Hq();
	}

	public void c(string path)
	{
	    try {
		ATz item = new ATz();

		// An index is used only within 0 to HM()-1; with HM() of 3, an index of 3 takes the else
		// branch.
		if ( HD() == true && resourceIndex >= 0 && resourceIndex < HM() ) {
		    ATz indexed = qq(resourceIndex);

		    L(indexed.n());
		    s(indexed.X());
		} else {
		    w("", path, "", item);

		    k().Clear();
		    k().Add(item);
		}
	    } finally {
	    }

	    try {
		base.c(path);
		HL();
	    } finally {
		// Reset in finally, so the values set above are cleared even if base.c or HL throws.
		L("");
		s("");
	    }
	}

	public bool Y(string path)
	{
	    ATz item = new ATz();

	    try {
		w("", path, "", item);

		return true;
	    } catch ( dWA ) {
	    }

	    return false;
	}

	public void i(string path)
	{
	    base.c(path);

	    do {
		// He runs at least once and repeats while D(o()) returns a positive value.
		He();
	    } while ( ((Adv)this).D(o()) > 0 );
	}

	public void i(string path, string name)
	{
	    base.c(path);
	    this.e(name);
	}

	public void t(string path)
	{
	    h(path);
	}

	public void Y(string path, string name)
	{
	    ATz item = new ATz();

	    w("", path, "", item);
	    item.Db(name);

	    k().Clear();
	    k().Add(item);

	    base.c(path);
	    Hn();
	}

	public void e(string path, string name)
	{
	    base.c(path);

	    ((AdT)this).k(true);

	    D(name);
	}

	public void V(string path, string target)
	{
	    ATz source = new ATz();
	    ATz destination = new ATz();
	    dOA folder = new dOA();
	    dOA name = new dOA();

	    // The target is split into folder and name, and the folder is resolved separately from the
	    // source path.
	    AdT.e(target, folder, name, true);

	    w("", path, "", source);
	    w("", folder.D(), "", destination);

	    base.c(path);

	    s(source.X());
	    j(destination.X(), name.D());
	}
    }

}
