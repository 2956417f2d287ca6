/*
 * Holds nine Gme fields and one int, returns each through its own getter, resets them all in U,
 * and makes shallow copies through ICloneable.
 */
using System;


namespace dwo230R{
	internal sealed class QcB : ICloneable
	{
public void U()
		{
	text1.E();
	text2.E();
	text3.E();
	text4.E();
	number=0;
	text5.E();
	text6.E();
	text7.E();
	text8.E();
	text9.E();
}

public string b()
		{
string d=text1.X();
return d;


}
public string I()
		{
string d=text2.X();
return d;


}
public string C()
		{
string d=text3.X();
return d;


}
public string N()
		{
string d=text4.X();
return d;


}
public int L()
		{
int d=number;
return d;


}
public string D()
		{
string d=text5.X();
return d;


}
public string z()
		{
string d=text6.X();
return d;


}
public string wU()
		{
string d=text7.X();
return d;


}
public string wb()
		{
string d=text8.X();
return d;


}
public string wI()
		{
string d=text9.X();
return d;


}
public Object Clone(){
			// MemberwiseClone copies field references, so the clone and the original share the
			// same Gme objects, and U on either one runs E on those shared objects, while number
			// is copied by value.
			Object d=MemberwiseClone();
			return d;

		}		
private Gme text1=new Gme();

private Gme text2=new Gme();

private Gme text3=new Gme();

private Gme text4=new Gme();
private int number=new int();
private Gme text5=new Gme();

private Gme text6=new Gme();

private Gme text7=new Gme();

private Gme text8=new Gme();

private Gme text9=new Gme();
	}
}
