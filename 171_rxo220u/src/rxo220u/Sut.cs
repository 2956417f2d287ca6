/*
 * Issues a GetPermissionCollection call under the "directory/" prefix with an object name and
 * type, reading each permission from the response. The owner is kept only when it is a SuW, and
 * settings go straight to the base class.
 */
namespace rxo220u
{
internal class Sut:SuA
{
public Sut(object owner):this(owner,(object)null)
{
}
	private SuW ownerComponent=null;
public Sut(object owner,object context):base(context)
{
if(owner is SuW)
{
ownerComponent=(SuW)owner;
}
base.BZ();
}
public void p(string objectName,string objectType)
{
SuY resultPath=new SuY();
S();
this.C("GetPermissionCollection","directory/",resultPath);
l("objectName",objectName);
l("objectType",objectType);
V(X.q(),resultPath.q()+"/GetPermissionCollection/Permissions/*/");
}
protected internal override string BI(SGO setting)
{
string r = base.BI(setting);
return r;
}
}
}
