/*
 * Holds state for one operation: an Id from a new GUID string, a name and source read from the
 * owner when built, settings, and a mutable flag and counter that Clone carries into a new
 * instance.
 */
using System;

namespace dds210p
{
	internal class OperationContext
	{
		public readonly string Id;

		public readonly string Name;

		public readonly string Source;

		public readonly euP Settings;

		public bool Flag;

		public long Counter;

		private readonly object owner;

		/// <summary>
		/// Flag starts false, Counter starts at zero, and each call gets a new Id.
		/// </summary>
		public OperationContext (eIZ owner, euP settings)
			: this (owner, owner.h ().r (), owner.dgv.E (), OperationContext.NewId (), settings, false, 0L)
		{

		}

		private OperationContext (object owner, string name, string source, string id, euP settings, bool flag, long counter)
		{
			this.owner = owner;
			this.Id = id;
			this.Settings = settings;
			this.Flag = flag;
			this.Counter = counter;
			this.Name = name;
			this.Source = source;
		}

		public object GetOwner ()
		{
			object result = this.owner;
			return result;
		}

		/// <summary>
		/// The copy shares owner and Settings with this instance and keeps the same Id, so Id
		/// cannot tell a clone from its source. Later changes to Flag or Counter on either one do
		/// not reach the other.
		/// </summary>
		public OperationContext Clone ()
		{
			OperationContext copy = new OperationContext (this.owner, this.Name, this.Source, this.Id, this.Settings, this.Flag, this.Counter);
			return copy;
		}

		private static string NewId ()
		{
			string id = Guid.NewGuid ().ToString ();
			return id;
		}
	}
}
