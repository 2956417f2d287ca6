/*
 * Stores one record as three parallel lists of names, values and raw entries, addressed through a
 * shared cursor. d sizes all three lists, q moves the cursor, h and l write at it, and Y, V and A
 * read at it.
 */
using System;
namespace rxo220u
{
internal class Sun:System.ICloneable
{
	private int currentIndex=0;
	private Suc names=new Suc(),values=new Suc(),rawEntries=new Suc();
public Sun()
{
this.currentIndex=0;
}
public int h()
{
int r=this.names.l();
return r;
}
public string Y()
{
string r=this.names.E(this.currentIndex);
return r;
}
public string V()
{
string r=this.values.E(this.currentIndex);
return r;
}
public string A()
{
string r=this.rawEntries.E(this.currentIndex);
return r;
}
public void d(int count)
{
names.C(count);
values.C(count);
rawEntries.C(count);
}
public void q(int index)
{
this.currentIndex=index;
}
public void h(string name)
{
names.G(this.currentIndex,name);
}
public void l(string value)
{
values.G(this.currentIndex,value);
}
/// <summary>
/// MemberwiseClone is shallow, so the clone shares the three Suc lists with the original. A change
/// through either one is seen by both.
/// </summary>
public object Clone()
{
object r=this.MemberwiseClone();
return r;
}
}
}
