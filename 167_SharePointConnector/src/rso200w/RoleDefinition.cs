/*
 * A mutable record for one role definition. Strings start empty and permissions starts at -1.
 */
namespace rso200w {
internal sealed class RoleDefinition {
	public bool ishidden = false;
	public string description = "";
	public string id = "";
	public string name = "";
	public string roletype = "";
	public long permissions = -1L;

public RoleDefinition() {}
}
}
