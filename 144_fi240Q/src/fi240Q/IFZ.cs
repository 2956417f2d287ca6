/*
 * Holds nine descriptive values set by a constructor: names, dn, ids, a long size, a type and two
 * digest strings. Only md5, sha1 and type can be read here, and Clone makes a member-wise copy.
 */
namespace fi240Q{
/// <summary>
/// Summary description for IFZ.
/// </summary>
internal sealed class IFZ : Cje
{
  string dn;
  string puid;
  string pid;
  string cname;
  long sz;
  string rdn;
  string type;
  string md5;
  string sha1;

	/// <summary>
	/// The parameter order differs from the field order, so callers must pass cname, rdn, dn, pid,
	/// puid, sz, type, md5, sha1 in that sequence.
	/// </summary>
	public IFZ(string cname, string rdn, string dn, string pid, string puid, long sz, string type, string md5, string sha1)
		: base()
	{
    this.cname = cname;
    this.rdn = rdn;
    this.dn = dn;
    this.pid = pid;
    this.puid = puid;
    this.sz = sz;
    this.md5 = md5;
    this.sha1 = sha1;
    this.type = type;
	}

	public IFZ()
		: base()
	{
		// Local variable initialization
		this.cname = "";
		this.rdn = "";
		this.dn = "";
		this.pid = "";
		this.puid = "";
		this.sz = 0L;
		this.md5 = "";
		this.sha1 = "";
    this.type = "";
	}

  public string getMd5()
  {
    return md5;
  }

  public string getSha1()
  {
    return sha1;
  }

  public string getType()
  {
      return type;
  }

  public override object Clone() { return this.MemberwiseClone(); }
}
}
