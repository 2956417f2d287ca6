/*
 * Base for providers. Every instance gets a CWh from one static Ilr factory, which is created
 * lazily the first time any constructor runs. The path and settings of that first constructor
 * build the factory; later constructors reuse it, and their path and settings go unused. o returns
 * the instance's CWh, while e builds a fresh one with the same options and flags.
 */
namespace rvp220H
{
	using System;
	using System.Collections;
	using System.Threading;

	internal abstract class Ing : IDisposable
	{
		private static Ilr factory = null;

		private static Hashtable cache = new Hashtable();

		public static bool f = false;

		public static bool q = false;

		private static string defaultName = null;

		public static readonly object v = new string(new char[1]);

		internal CWh P = null;

		private ebl options = null;

		/// <summary>
		/// Defaults to 8 for the parameterless constructor. The other constructor overwrites it
		/// before calling the factory.
		/// </summary>
		private int flags = 8;

		private ICl connection = null;

		private bool closed = false;

		private void EnsureFactory(string path, string settings)
		{
			// Double-checked creation. The unlocked test skips the lock once the factory exists,
			// and the second test inside the lock stops a thread that waited from building a
			// second factory.
			if (factory == null)
			{
				bool lockTaken = false;
				string lockObject = "v2";
				try
				{
					Monitor.Enter(lockObject, ref lockTaken);
					if (factory == null)
					{
						factory = new Ilr(path, settings);
					}
				}
				finally
				{
					if (lockTaken) 
					{
						Monitor.Exit(lockObject);
					}
				}
			}
		}

		public Ing()
		{
			string path = ".";
			string settings = null;
			this.EnsureFactory(path, settings);
			this.P = factory.H(new Iee(null), (CoY)null, (CoY)null, options, flags);
		}

		public Ing(string path, string settings, ebl options, int flags)
		{
			this.flags = flags;
			this.EnsureFactory(path, settings);
			this.options = options;
			this.P = factory.H(new Iee(null), (CoY)null, (CoY)null, options, this.flags);
		}

		public CWh e()
		{
			CWh created = factory.H(new Iee(null), (CoY)null, (CoY)null, this.options, this.flags);
			return created;
		}

		public CWh o()
		{
			CWh current = this.P;
			return current;
		}

		public static string n()
		{
			// Returns an empty string until some instance has created the factory.
			string result = factory == null ? "" : factory.C();
			return result;
		}

		public void Dispose()
		{
		}

		internal static void u(IlQ context, Sue[] items)
		{
			foreach (Sue item in items)
			{
				// Each item's wj() key is added to context.Y.fmk and mapped in context.fva to a
				// CZu wrapping the item. A repeated key replaces the earlier fva value.
				context.Y.fmk.Add(item.wj());
				context.fva[item.wj()] = new CZu(item);
			}
		}
	}
}
