/*
 * Static helpers used by the operations. They keep a per-connection value cache, with each value
 * stored in a Pq holder, and emit schema rows. They also copy rows, run a query into an array of
 * rows, create objects by reflection and check whether a list holds an exact type.
 */
using System;
namespace rxo220u
{
	internal class SVd
	{
		private static AG sync = new AG();
		public static bool dfr = false;
		/// <summary>
		/// Holder kept in the cache for each key. yI clears the stored value.
		/// </summary>
		public sealed class Pq : IX
		{
			public object n;
			public Pq()
			{
			}
			public void yI()
			{
				n = null;
			}
		}
		public SVd()
		{
		}
		public static object w(cef context, string key)
		{
			JJu cache = f(context);
			object value = O(cache, key);
			return value;
		}
		/// <summary>
		/// A missing key returns null, the same as a key whose stored value is null.
		/// </summary>
		public static object O(JJu cache, string key)
		{
			SVd.Pq holder = (SVd.Pq)cache.aM(key);
			if (holder != null)
			{
				return holder.n;
			}
			return null;
		}
		public static void R(cef context, string key, object value)
		{
			j(f(context), key, value);
		}
		/// <summary>
		/// An existing holder is reused and updated, and it is always put back into the cache under
		/// the key.
		/// </summary>
		public static void j(JJu cache, string key, object value)
		{
			SVd.Pq holder = (SVd.Pq)cache.aM(key);
			if (holder == null)
			{
				holder = new SVd.Pq();
			}
			holder.n = value;
			cache.Dt(key, holder);
		}
		public static JJu f(cef context)
		{
			// The cache belongs to the "connection" object in the context, which must be a tB.
			JJu cache = ((tB)context.kX("connection")).ON();
			return cache;
		}
		public static void U(cef context, JOl column)
		{
			cOA row = context.Jg();
			row.NI("@isschema", "true");
			// Catalog and schema names are written only when they are not empty. Flags are written
			// as "true" or "false", and the ordinal as text.
			if (!pO.YF(column.q()))
			{
				row.NI("CatalogName", column.q());
			}
			if (!pO.YF(column.m()))
			{
				row.NI("SchemaName", column.m());
			}
			row.NI("TableName", column.Y());
			row.NI("ColumnName", column.T());
			row.NI("DataTypeName", column.G());
			row.NI("Description", column.qC());
			row.NI("IsKey", column.qY() ? "true" : "false");
			row.NI("IsNullable", column.qq() ? "true" : "false");
			row.NI("Ordinal", string.Concat((object)column.R()));
			context.FL();
		}
		/// <summary>
		/// The target is cleared first and then takes the source's Fy flag. Each value of each name
		/// is then copied at its own index, so attributes with several values keep all of them in
		/// order.
		/// </summary>
		public static void R(cOA source, cOA target)
		{
			target.MN(null);
			target.Mo(source.Fy());
			foreach (string name in source.FH())
			{
				for (int index = 0; index < source.My(name); index++)
				{
					target.Iy(name, source.ND(name, index), index);
				}
			}
		}
		public static cOA[] f(string query, tB connection)
		{
			try
			{
				// The reader is always released in finally. Null column values become "", and any
				// exception, including one raised while reading rows, is rethrown wrapped in pS.
				lO reader = connection.Iy().sD(new hY(connection, new JGh(JMV.R(query), 1)), new JGp(), 0);
				try
				{
					JQl<cOA> rows = new JQl<cOA>();
					while (reader.DB())
					{
						cOA row = JlO.l();
						foreach (JOl column in reader.DP())
						{
							object value = reader.DN(column.R());
							row.NI(column.T(), value == null ? "" : value.ToString());
						}
						rows.Add(row);
					}
					return rows.f();
				}
				finally
				{
					reader.Dt();
				}
			}
			catch (System.Exception ex)
			{
				throw new pS(ex);
			}
		}
		public static object V(System.Type type)
		{
			try
			{
				// The type needs a public parameterless constructor. Without one, GetConstructor
				// returns null, and the failing Invoke is rethrown as an Af with code "500".
				return type.GetConstructor(new System.Type[0]).Invoke(new object[0]);
			}
			catch (System.Exception ex)
			{
				throw new Af("500", pO.Fh(ex));
			}
		}
		public static bool q(object[] items, System.Type type)
		{
			for (int index = 0; index < items.Length; index++)
			{
				// Only an exact type match counts, so an instance of a subclass does not match.
				if (items[index].GetType().Equals(type))
				{
					return true;
				}
			}
			return false;
		}
	}
}
