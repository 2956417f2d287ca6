/*
 * Holds nine eke slots and an int revision, exposes each slot's R() result through a getter, and
 * offers ResetAll, which calls G() on every slot and zeroes revision, plus a shallow Clone.
 */
namespace SapHanaConnector {
using System;
using System.Data.Common;

internal sealed class SnapshotHolder : System.ICloneable {
		public void ResetAll()
{
primary.G();
secondary.G();
tertiary.G();
quaternary.G();
// Within this class only the field initializer and this line assign revision, so GetRevision
// returns 0.
revision = 0;
quinary.G();
senary.G();
septenary.G();
octonary.G();
nonary.G();

}
 public string GetPrimary()
{
string result;
result = primary.R();
return result;
}

 public string GetSecondary()
{
string result;
result = secondary.R();
return result;
}

 public string GetTertiary()
{
string result;
result = tertiary.R();
return result;
}

 public string GetQuaternary()
{
string result;
result = quaternary.R();
return result;
}

 public int GetRevision()
{
int result;
result = revision;
return result;
}

 public string GetQuinary()
{
string result;
result = quinary.R();
return result;
}

 public string GetSenary()
{
string result;
result = senary.R();
return result;
}

 public string GetSeptenary()
{
string result;
result = septenary.R();
return result;
}

 public string GetOctonary()
{
string result;
result = octonary.R();
return result;
}

 public string GetNonary()
{
string result;
result = nonary.R();
return result;
}

public object Clone()
 {
object result;
// MemberwiseClone makes a shallow copy: revision is copied by value and each eke field is copied
// as it stands.
result = MemberwiseClone();
return result;
}


private eke primary = new eke();
private eke secondary = new eke();
private eke tertiary = new eke();
private eke quaternary = new eke();
private eke quinary = new eke();
private eke senary = new eke();
private eke septenary = new eke();
private eke octonary = new eke();
private eke nonary = new eke();
private int revision = 0;}

}
