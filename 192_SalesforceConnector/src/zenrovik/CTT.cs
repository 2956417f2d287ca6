/*
 * Static helpers shared by the connector. They store and read values in a per-connection hhZ cache
 * through OR wrapper entries, and write a schema row describing one column. They also copy all
 * values between rows and run a query into an array of string-valued rows. The remaining helpers
 * find the first bR in the connection's wk chain, build an instance by reflection, and test an
 * array for an exact type.
 */
using System;

namespace zenrovik
{
	internal class CTT
	{
		public sealed class OR : OL
		{
			/// <summary>
			/// Holds one cached object per key; uX clears it without removing the entry.
			/// </summary>
			public object v = null;

			public OR()
			{
			}

			public void uX()
			{
				v = null;
			}
		}

		private static dQ sharedState = new dQ();

		public static bool w = false;

		public static object p(XRV item, string key)
		{
			hhZ cache = R(item);
			return v(cache, key);
		}

		public static object v(hhZ cache, string key)
		{
			// A missing key and a key whose stored value is null both yield null.
			OR entry = (OR)(object)cache.wO(key);
			if (entry != null)
			{
				return entry.v;
			}
			return null;
		}

		public static void D(XRV item, string key, object value)
		{
			A(R(item), key, value);
		}

		public static void A(hhZ cache, string key, object value)
		{
			// An existing entry is reused, so the same OR object stays in the cache and only its
			// value changes.
			OR entry = (OR)(object)cache.wO(key);
			if (entry == null)
			{
				entry = new OR();
			}
			entry.v = value;
			cache.hI(key, entry);
		}

		public static hhZ R(XRV item)
		{
			// The cache comes from the item's "connection" property, which must be an eT.
			return ((eT)item.Lf("connection")).XA();
		}

		public static void Q(XRV item, hVk column)
		{
			XVs row = (XVs)item.jV();
			row.wa("@isschema", "true");
			// Catalog and schema names are written only when fb.hL reports them non-empty. The
			// other fields are always written.
			if (!fb.hL(column.b()))
			{
				row.wa("CatalogName", column.b());
			}
			if (!fb.hL(column.F()))
			{
				row.wa("SchemaName", column.F());
			}
			row.wa("TableName", column.D());
			row.wa("ColumnName", column.o());
			row.wa("DataTypeName", column.bp());
			row.wa("Description", column.bG());
			row.wa("IsKey", column.by() ? "true" : "false");
			row.wa("IsNullable", column.bF() ? "true" : "false");
			row.wa("Ordinal", string.Concat(column.p()));
			item.jh();
		}

		public static void H(XVs source, XVs target)
		{
			// The target is reset through Lc(null) and yV before copying. Every value of a
			// multi-valued name is copied under its own index j.
			target.Lc(null);
			target.yV(source.ja());
			string[] names = source.jw();
			for (int i = 0; i < names.Length; i++)
			{
				string name = names[i];
				for (int j = 0; j < source.LI(name); j++)
				{
					target.Xa(name, source.ww(name, j), j);
				}
			}
		}

		public static XVs[] l(string query, eT connection)
		{
			try
			{
				// The reader is closed in the finally block on both success and failure. Any
				// exception, including one from opening the reader, is rethrown as fd.
				Tb reader = connection.Xu().nh(new uX(connection, new hMP(hLa.aE(query), 1)), new hMw(), 0);
				try
				{
					hkk<XVs> rows = new hkk<XVs>();
					while (reader.hB())
					{
						XVs row = (XVs)hTM.C();
						hVk[] columns = reader.hS();
						foreach (hVk column in columns)
						{
							object value = reader.hw(column.p());
							// Null column values are stored as empty strings.
							row.wa(column.o(), (value == null) ? "" : value.ToString());
						}
						rows.Add(row);
					}
					return rows.K();
				}
				finally
				{
					reader.hE();
				}
			}
			catch (Exception e)
			{
				throw new fd(e);
			}
		}

		public static void K(eT connection)
		{
			try
			{
				wk current;
				// Follows nk from connection.Xu() until it reaches a bR or the end of the chain.
				// If no bR is found, nothing is called.
				for (current = connection.Xu(); current != null && !(current is bR); current = current.nk())
				{
				}
				if (current != null)
				{
					((bR)(object)current).l();
				}
			}
			catch (Exception e)
			{
				throw new fd(e);
			}
		}

		public static object J(Type type)
		{
			try
			{
				// Needs a parameterless constructor. When none exists, GetConstructor returns null
				// and the resulting exception becomes a dM with code "500".
				return type.GetConstructor(new Type[0]).Invoke(new object[0]);
			}
			catch (Exception e)
			{
				throw new dM("500", fb.qu(e));
			}
		}

		public static bool Y(object[] items, Type type)
		{
			for (int i = 0; i < items.Length; i++)
			{
				// Only an exact type match counts; derived types do not.
				if (items[i].GetType().Equals(type))
				{
					return true;
				}
			}
			return false;
		}
	}
}
