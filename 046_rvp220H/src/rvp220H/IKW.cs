using System;

namespace rvp220H
{
	
	/// <summary> Utility methods shared by multiple custom operations. </summary>
	internal class IKW
	{
	/// <summary> Gets current value at key from global map object. </summary>
	public static object P(CWh context, string key)
	{
		eag map = q(context);
		object value = n(map, key);
		return value;
	}

	/// <summary> Returns a value that may be null. </summary>
	public static object n(eag map, string key)
	{
		IKW.rX holder = (IKW.rX) map.Mt(key);
		object value;
		if (holder != null)
		{
			value = holder.Q;
		}
		else
		{
			value = null;
		}
		return value;
	}

	/// <summary> Inserts value at key into global map. </summary>
	public static void l(CWh context, string key, object value)
	{
		r(q(context), key, value);
	}

	/// <summary> Stores the value in a container since data could be null. </summary>
	public static void r(eag map, string key, object value)
	{
		IKW.rX holder = (IKW.rX) map.Mt(key);
		if (holder == null)
		{
			holder = new IKW.rX();
		}
		holder.Q = value;
		map.kp(key, holder);
	}

	/// <summary> Gets the connection's global map. </summary>
	public static eag q(CWh context)
	{
		eag map = ((Stu) context.jY("connection")).At();
		return map;
	}

	/// <summary> Gets the global state store. </summary>
	public static eag g(CWh context)
	{
		eag map = (eag) context.jY("statestore");
		return map;
	}

	public static void g(CWh context, CSe column)
	{
		IlW item = context.sU();
		item.cY("@isschema", "true");
		if (!ShP.wL(column.T()))
		{
			item.cY("CatalogName", column.T());
		}
		if (!ShP.wL(column.V()))
		{
			item.cY("SchemaName", column.V());
		}
		item.cY("TableName", column.F());
		item.cY("ColumnName", column.x());
		item.cY("DataTypeName", column.P());
		item.cY("Description", column.EF());
		item.cY("IsKey", column.ET() ? "true" : "false");
		item.cY("IsNullable", column.Ej() ? "true" : "false");
		item.cY("Ordinal", column.r()+"");
		context.sk();
	}

	/// <summary> Copies the contents of one inputitem into another. </summary>
	public static void S(IlW source, IlW target)
	{
		target.jj(null);
		target.jZ(source.sw());
		foreach (string name in source.sh())
		{
			for (int index = 0; index < source.jQ(name); index++)
			{
				target.tj(name, source.cw(name, index), index);
			}
		}
	}

	/// <summary> Executes a query. </summary>
	public static IlW[] u(string query, Stu connection)
	{
		try
		{
			SdX reader = connection.hc().LE(new SYh(connection, new CeX(etC.o(query), 1)), new Cel(), 0);
			try
			{
				eKe<IlW> items = new eKe<IlW>();
				while (reader.cj())
				{
					IlW item = edv.u();
					foreach (CSe column in reader.cZ())
					{
						object value = reader.hE(column.r());
						item.cY(column.x(), value == null ? "" : value.ToString());
					}
					items.Add(item);
				}
				return items.T();
			}
			finally
			{
				reader.cs();
			}
		}
		catch (System.Exception ex)
		{
			throw new Snh(ex);
		}
	}

	/// <summary> Creates objects needed for transform processing. </summary>
	public static object H(System.Type type)
	{
	try
	{
		return type.GetConstructor(new System.Type[0]).Invoke(new object[0]);
	}
	catch (System.Exception ex)
	{
		throw new SFC("500", ShP.YR(ex));
	}
	}

	/// <summary> Checks whether any of the objects is of the given type. </summary>
	public static bool o(object[] items, System.Type type)
	{
		foreach (object item in items)
		{
			if (item.GetType().Equals(type))
			{
				return true;
			}
		}
		return false;
	}

	public IKW()
	{
	}

	private static SFP container = new SFP();

	public static bool gfl = false;

	/// <summary> Container for global values, which may be null. </summary>
	public sealed class rX:Soe
	{
		public object Q;

	public rX()
	{
	}

	/// <summary> Releases the stored value. </summary>
	public void Ya()
	{
		Q = null;
	}
	}
}
}
