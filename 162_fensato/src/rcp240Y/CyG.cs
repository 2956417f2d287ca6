/*
 * Exposes a catalog table from CXO through the wq interface. Column descriptions are fetched from
 * columnSource.yc(k()) the first time lc() finds none, so lJ() reports 0 until lc() has run.
 * Values come from yi(index), whatever type is requested.
 */
using System.Xml.XPath;
using System.Runtime.CompilerServices;
using System.Data.Common;
using System.Xml.Serialization;
using EvdeFen.ODBCm;

namespace rcp240Y {
internal sealed class CyG : CXO, wq
{
	
	private GGw[] columns;
	private readonly COd columnSource;

	public CyG(CXb connection, string catalog, string table, COd columnSource) : base(connection, catalog, table, false, false)
	{
		this.columnSource = columnSource;
	}
	
	public bool ly()
	{
		bool result = false;
		return result;
	}
	
	public bool lN()
	{
		bool result = this.NJ();
		return result;
	}
	
	public bool ls(int index)
	{
		bool result = j(index);
		return result;
	}
	
	public GGw[] lc()
	{
		GGw[] result;
		if (columns == null || 0 == columns.Length)
		{
			columns = columnSource.yc(k());
		}
		
		result = columns;
		return result;
	}
	
	public object lZ(int index)
	{
		object result = this.yi(index);
		return result;
	}
	
	public object pN(int index, int type)
	{
		object result = this.yi(index);
		return result;
	}
	
	public int lJ()
	{
		int result = (columns != null) ? columns.Length : 0;
		return result;
	}
	
	public int ls()
	{
		int result = -1;
		return result;
	}
	
	public void wx(um listener)
	{
	}
	
}
}
