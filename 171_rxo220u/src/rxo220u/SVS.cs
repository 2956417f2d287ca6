/*
 * Runs an inner operation around a set of pluggable row handlers. HQ stores the context in dfj,
 * and h picks the handlers registered for the current operation. Each handler then gets FW, the
 * inner operation runs through cZ, and each handler gets FH at the end. While cZ runs, every row
 * the inner operation produces comes back through yJ and is offered to the handlers. A row that no
 * handler claims is committed to the output. dfj has to be set before h, cZ or yJ run.
 */
using System;
namespace rxo220u
{
	internal partial class SVS : fV, uh
	{
		protected internal cef dfj;
		private fV innerOperation;
		/// <summary>
		/// handlerTypes, handlerOperations and handlerIds share the same int ids. Each id in
		/// handlerIds must have an entry in both maps, or h fails on the lookup.
		/// </summary>
		private clp<int, System.Type> handlerTypes = new clp<int, System.Type>();
		private clp<int, SVS.PD> handlerOperations = new clp<int, SVS.PD>();
		private cud<int> handlerIds = new cud<int>();
		private SVS.PD operation = SVS.PD.None;
		private JQl<SXW> handlers = new JQl<SXW>();
		private bool copyItemToOutput = false;
		public SVS()
		{
		}
		/// <summary>
		/// Handlers are built before the inner operation runs and are given FH only after it has
		/// produced all of its rows.
		/// </summary>
		public virtual void HQ(cef context)
		{
			dfj = context;
			this.h();
			cue<SXW> enumerator = handlers.U();
			try
			{
				while (enumerator.MoveNext())
				{
					enumerator.Current.FW(dfj);
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((System.IDisposable)enumerator).Dispose();
				}
			}
			this.cZ();
			enumerator = handlers.U();
			try
			{
				while (enumerator.MoveNext())
				{
					enumerator.Current.FH(context);
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((System.IDisposable)enumerator).Dispose();
				}
			}
		}
		/// <summary>
		/// This default needs innerOperation and throws "You must override this method." when it is
		/// null. It passes the context input to the inner operation and this object as the row
		/// callback.
		/// </summary>
		public virtual void cZ()
		{
			if (innerOperation == null)
			{
				throw SVB.f("You must override this method.");
			}
			dfj.Is(innerOperation, dfj.JQ(), (uh)this);
		}
		/// <summary>
		/// FD is called on each handler in list order. Only a handler whose BD returns true also
		/// gets FI, and BH marks the item as handled. BI ends the loop early, so later handlers
		/// never see the item. When no handler claims the item it is committed, and it is copied
		/// into the output row first only if copyItemToOutput is set.
		/// </summary>
		public void yJ(cOA item)
		{
			bool handled = false;
			cue<SXW> enumerator = handlers.U();
			try
			{
				while (enumerator.MoveNext())
				{
					SXW handler = enumerator.Current;
					handler.FD(item);
					if (handler.BD())
					{
						handler.FI(item);
						if (handler.BH())
						{
							handled = true;
						}
						if (handler.BI())
						{
							break;
						}
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((System.IDisposable)enumerator).Dispose();
				}
			}
			if (!handled)
			{
				if (this.copyItemToOutput)
				{
					SVd.R(item, dfj.Jg());
				}
				dfj.FL();
			}
		}
		public void h()
		{
			// An operation set earlier through U is kept. Otherwise it is read from the "_op"
			// value of the input.
			if (this.operation == SVS.PD.None)
			{
				U(dfj.JQ().MH("_op"));
			}
			foreach (int id in handlerIds)
			{
				// An id is skipped when its operation differs from the current one, when a Select
				// does not apply, or when an instance of exactly that type is already in handlers.
				// This keeps duplicate types out.
				bool skip = !handlerOperations.m(id).Equals(this.operation) || !IsApplicable(this.operation) || SVd.q(handlers.f(), handlerTypes.m(id));
				if (!skip)
				{
					handlers.Add((SXW)SVd.V(handlerTypes.m(id)));
				}
			}
			// The option is parsed by pO.QH with false as the default.
			this.copyItemToOutput = pO.QH(dfj.kc("copyitemtooutputitem"), false);
		}
		private bool IsApplicable(SVS.PD op)
		{
			// A Select counts as applicable only when IV.BE returns false for the context.
			if (op == SVS.PD.Select)
			{
				return !IV.BE(dfj);
			}
			return true;
		}
		/// <summary>
		/// Any value that matches none of the six names sets the operation to None. h then loads
		/// only handlers registered for None.
		/// </summary>
		public void U(string op)
		{
			if (pO.fY(op, "select", true))
			{
				this.operation = SVS.PD.Select;
			}
			else if (pO.fY(op, "insert", true))
			{
				this.operation = SVS.PD.Insert;
			}
			else if (pO.fY(op, "update", true))
			{
				this.operation = SVS.PD.Update;
			}
			else if (pO.fY(op, "listviews", true))
			{
				this.operation = SVS.PD.ListViews;
			}
			else if (pO.fY(op, "listtables", true))
			{
				this.operation = SVS.PD.ListTables;
			}
			else if (pO.fY(op, "listcolumns", true))
			{
				this.operation = SVS.PD.ListColumns;
			}
			else
			{
				this.operation = SVS.PD.None;
			}
		}
		public string yg()
		{
			string a = "";
			return a;
		}
	}
}
