/*
 * Marker types for decoded values. Csu holds the elements of a set decoded by Csq, Csz.f stands
 * for an absent field value, and Cyl.X() fills missing tuple items and prints as None.
 */
using System.Xml.XPath;
using System.Runtime.CompilerServices;
using System.Data.Common;
using System.Xml.Serialization;
using Gus;
using EvdeFen.ODBCm;

namespace rcp240Y {
internal abstract class Csy
{
	
	protected Csy()
	{
	}
	
}

internal sealed class Csu : Csy
{
	
	public object[] V;

	public Csu(int count)
	{
		this.V = new object[count];
	}
	
}

internal sealed class Csz : Csy
{
	
	private Csz()
	{
	}
	
	public static readonly Csz f = new Csz();

}

internal sealed class Cyl : Csy
{
	
	private Cyl()
	{
	}
	
	public override string ToString()
	{
		string result = "None";
		return result;
	}
	
	public static Csy X()
	{
		Csy result = Cyl.Instance;
		return result;
	}
	
	private static readonly Cyl Instance = new Cyl();

}
}
