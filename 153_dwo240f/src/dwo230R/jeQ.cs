/*
 * Static helpers shared by operations. They provide a per-connection key/value cache, schema-row
 * output, item copying, turning query results into items, reflective construction and a type
 * check. Cache values are wrapped in Iz entries stored in the BQx obtained from the context's
 * 'connection' object.
 */
using System;
using MelmeTro;
using dwo230R;
using cwh230R;
using System.Runtime.CompilerServices;

namespace dwo230R
{
	internal class jeQ
	{
		public static object W(MelmeTro.RSBContext context, string key)
		{
			BQx cache = null;
			cache = L(context);
			object value;
			value = U(cache, key);
			return value;
		}

		/// <summary>
		/// A missing key yields null, exactly as a stored null value does.
		/// </summary>
		public static object U(BQx cache, string key)
		{
			jeQ.Iz entry;
			object value;
			entry = (jeQ.Iz)cache.Vs(key);
			bool skip = entry == null;
			if (!skip)
			{
				value = entry.Y;
			}
			else
			{
				value = null;
			}

			return value;
		}

		public static void N(MelmeTro.RSBContext context, string key, object value)
		{
			Q(L(context), key, value);
		}

		/// <summary>
		/// An existing entry is reused and its value replaced; in both cases the entry is stored
		/// again under the key.
		/// </summary>
		public static void Q(BQx cache, string key, object value)
		{
			jeQ.Iz entry;
			entry = (jeQ.Iz)cache.Vs(key);
			bool skip = !(entry == null);
			if (!skip)
			{
				entry = new dwo230R.jeQ.Iz();
			}

			entry.Y = value;
			cache.Oc(key, entry);
		}

		/// <summary>
		/// The context must hold an sG under 'connection'; any other object fails the cast.
		/// </summary>
		public static BQx L(MelmeTro.RSBContext context)
		{
			BQx cache;
			cache = ((sG)context.GetObject("connection")).Js();
			return cache;
		}

		/// <summary>
		/// Writes one schema row. Catalog and schema are set only when non-empty, key and nullable
		/// flags become 'true' or 'false', and the ordinal is written as text, so 3 becomes '3'.
		/// The row is pushed at the end.
		/// </summary>
		public static void E(MelmeTro.RSBContext context, BZN column)
		{
			MelmeTro.RSBItem item;

			item = context.GetOutputItem();
			item.SetAttr("@isschema", "true");
			bool skip;
			skip = KK.aG(column.S());
			if (!skip)
			{
				item.SetAttr("CatalogName", column.S());
			}

			skip = KK.aG(column.F());
			if (!skip)
			{
				item.SetAttr("SchemaName", column.F());
			}

			item.SetAttr("TableName", column.o());
			item.SetAttr("ColumnName", column.A());
			item.SetAttr("DataTypeName", column.C());
			item.SetAttr("Description", column.rF());
			item.SetAttr("IsKey", column.rb() ? "true" : "false");
			item.SetAttr("IsNullable", column.D() ? "true" : "false");
			item.SetAttr("Ordinal", string.Concat(column.b()));
			context.PushItem();
		}

		/// <summary>
		/// Target attributes are cleared first. Then every value of each attribute is copied by
		/// index, so multi-valued attributes keep their order.
		/// </summary>
		public static void R(MelmeTro.RSBItem source, MelmeTro.RSBItem target)
		{
			target.ClearAttrs(null);
			target.UseVectorItem(source.IsVectorItem());
			string name;
			string[] names = source.ListAttrs();
			for (int index = 0; index < names.Length; index++)
			{
				name = names[index];
				for (int valueIndex = 0; valueIndex < source.GetAttrCount(name); valueIndex++)
				{
					target.SetAttr(name, source.GetAttr(name, valueIndex), valueIndex);
				}
			}
		}

		/// <summary>
		/// While reader.Ow() is true, an item is built with one attribute per column, named by
		/// column.A() and valued by reader.Oh at column.b(); null values become empty strings. The
		/// reader is closed through Om even when reading fails, and any exception, including one
		/// from closing, is wrapped in ye.
		/// </summary>
		public static MelmeTro.RSBItem[] Q(string query, sG connection)
		{
			aO reader;

			try
			{
				reader = connection.Ot().jw(new ce(connection, new NlT(BRO.Y(query), 1)), new Nll(), 0);
				try
				{
					MelmeTro.RSBItem[] ret;
					BmU<MelmeTro.RSBItem> items = new BmU<MelmeTro.RSBItem>();
					while (reader.Ow())
					{
						MelmeTro.RSBItem item = BIZ.g();
						BZN[] columns;
						columns = reader.OP();
						for (int index = 0; index < columns.Length; index++)
						{
							BZN column = columns[index];
							object value = reader.Oh(column.b());
							item.SetAttr(column.A(), (value == null) ? "" : value.ToString());
						}

						items.Add(item);
					}

					ret = items.A();
					return ret;
				}
				finally
				{
					reader.Om();
				}
			}
			catch (System.Exception ex)
			{
				throw new ye(ex);
			}
		}

		/// <summary>
		/// Needs a public parameterless constructor. When none exists, GetConstructor returns null
		/// and the resulting exception, like any failure inside the constructor, becomes
		/// RSBException with code 500.
		/// </summary>
		public static object R(System.Type type)
		{
			try
			{
				return type.GetConstructor(new System.Type[]{}).Invoke(new object[]{});
			}
			catch (System.Exception ex)
			{
				throw new MelmeTro.RSBException("500", KK.BG(ex));
			}
		}

		/// <summary>
		/// Compares exact runtime types, so a subclass instance does not match, and an empty array
		/// gives false.
		/// </summary>
		public static bool o(object[] items, System.Type type)
		{
			for (int index = 0; index < items.Length; index++)
			{
				bool skip = !items[index].GetType().Equals(type);
				if (!skip)
				{
					return true;
				}
			}

			return false;
		}

		public jeQ()
		{
		}

		private static dK shared = new dK();

		public sealed class Iz : WI
		{
			public object Y = null;

			public Iz()
			{
			}

			/// <summary>
			/// Clears the held value.
			/// </summary>
			public void rx()
			{
				Y = null;
			}
		}

		public static bool q = false;
	}

}
