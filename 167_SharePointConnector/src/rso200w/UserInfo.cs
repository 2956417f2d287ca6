/*
 * A mutable record for one user's details, filled by the user callback before the row is written.
 * Strings start empty and both flags start false.
 */
namespace rso200w {
internal sealed class UserInfo {
	public string id = "";
	public string name = "";
	public string email = "";
	public string loginname = "";
	public string notes = "";
	public string securityid = "";
	public bool isindomaingroup = false;
	public bool issiteadmin = false;

public UserInfo() {}
}
}
