/*
 * Holds one long number and three strings, each with its own getter and setter, with the strings
 * kept in SuY holders.
 */
namespace rxo220u
{
internal class SuI
{
	private long number=0L;
	private bool flag=false;
	private SuY first=new SuY(),second=new SuY(),third=new SuY(),fourth=new SuY(),fifth=new SuY();
public SuI()
{
this.number=0L;
this.flag=false;
}
public string i()
{
string r=this.first.q();
return r;
}
public string n()
{
string r=this.third.q();
return r;
}
public string R()
{
string r=this.fourth.q();
return r;
}
public long V()
{
long r=this.number;
return r;
}
/// <summary>
/// The setters pair with differently named getters: n(string) feeds i(), m feeds n(), w feeds R(),
/// and K feeds V().
/// </summary>
public void n(string value)
{
this.first.h(value);
}
public void m(string value)
{
this.third.h(value);
}
public void w(string value)
{
this.fourth.h(value);
}
public void K(long value)
{
this.number=value;
}
}
}
