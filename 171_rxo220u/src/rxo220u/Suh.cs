/*
 * Holds one int and five strings, each with its own getter and setter. The names do not pair the
 * same way: l sets what V reads, q feeds l(), f feeds G, R feeds b, O feeds E, and w(int) feeds
 * w().
 */
namespace rxo220u
{
internal class Suh
{
	private int number=0;
	private SuY first=new SuY(),second=new SuY(),unused=new SuY(),third=new SuY(),fourth=new SuY(),fifth=new SuY();
public Suh()
{
this.number=0;
}
public string V()
{
string r=this.first.q();
return r;
}
public string l()
{
string r=this.second.q();
return r;
}
public string G()
{
string r=this.third.q();
return r;
}
public string b()
{
string r=this.fourth.q();
return r;
}
public string E()
{
string r=this.fifth.q();
return r;
}
public int w()
{
int r=this.number;
return r;
}
public void l(string value)
{
this.first.h(value);
}
public void q(string value)
{
this.second.h(value);
}
public void f(string value)
{
this.third.h(value);
}
public void R(string value)
{
this.fourth.h(value);
}
public void O(string value)
{
this.fifth.h(value);
}
public void w(int value)
{
this.number=value;
}
}
}
