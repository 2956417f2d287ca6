/*
 * Runs an operation with pluggable JXL handlers. Exec stores the context and builds the handler
 * list in R. It then calls TO on each handler, runs the operation in fr, and calls TE on each
 * handler. Items emitted during fr come back through FireItem, where handlers may claim them;
 * items nobody claims are pushed to the output.
 */
namespace dwo240f
{
	internal partial class JYE : MelmeTro.RSBOperation, MelmeTro.RSBCallback
	{
		protected internal MelmeTro.RSBContext O;

		private MelmeTro.RSBOperation operation;
		/// <summary>
		/// handlerTypes, handlerOps and handlerIds share the same int id. R walks handlerIds and
		/// uses each id to look up its type and op.
		/// </summary>
		private DPL<int, System.Type> handlerTypes = new DPL<int, System.Type>();
		private DPL<int, qo> handlerOps = new DPL<int, qo>();
		private JAM<int> handlerIds = new JAM<int>();

		private qo op = qo.none;
		private gEA<JXL> handlers = new gEA<JXL>();
		private bool copyItem = false;

		public JYE()
		{
		}

		public virtual void Exec(MelmeTro.RSBContext context)
		{
			this.O = context;
			R();
			JAf<JXL> items = handlers.H();
			try
			{
				while (items.MoveNext())
				{
					items.Current.TO(this.O);
				}
			}
			finally
			{
				if (items != null)
				{
					((System.IDisposable) items).Dispose();
				}
			}
			fr();
			items = handlers.H();
			try
			{
				while (items.MoveNext())
				{
					items.Current.TE(context);
				}
			}
			finally
			{
				if (items != null)
				{
					((System.IDisposable) items).Dispose();
				}
			}
		}

		public virtual void fr()
		{
			if (operation == null)
			{
				throw JYu.Eh("You must override this method.");
			}
			this.O.Call(operation, this.O.GetInputItem(), this);
		}
		/// <summary>
		/// Every handler sees the item through TA. Only handlers whose fT is true process it with
		/// Tq; fI marks the item handled, and ff stops the remaining handlers.
		/// </summary>
		public void FireItem(MelmeTro.RSBItem item)
		{
			bool handled = false;
			JAf<JXL> items = handlers.H();
			try
			{
				while (items.MoveNext())
				{
					JXL handler = items.Current;
					handler.TA(item);
					if (handler.fT())
					{
						handler.Tq(item);
						if (handler.fI())
						{
							handled = true;
						}
						if (handler.ff())
						{
							break;
						}
					}
				}
			}
			finally
			{
				if (items != null)
				{
					((System.IDisposable) items).Dispose();
				}
			}
			if (!handled)
			{
				if (copyItem)
				{
					JYN.F(item, this.O.GetOutputItem());
				}
				this.O.PushItem();
			}
		}

		public void R()
		{
			// An op that is already set is kept; otherwise the input item's "_op" attribute
			// decides it.
			if (op == qo.none)
			{
				n(this.O.GetInputItem().GetAttr("_op"));
			}
			System.Collections.IEnumerator ids = handlerIds.GetEnumerator();
			try
			{
				while (ids.MoveNext())
				{
					int id = (int) ids.Current;
					// A handler type is added only when its op matches, that op is allowed, and
					// JYN.R returns false for the current list and that type.
					if (handlerOps.S(id).Equals(op) && IsAllowed(op) && !JYN.R(handlers.i(), handlerTypes.S(id)))
					{
						handlers.Add((JXL) JYN.j(handlerTypes.S(id)));
					}
				}
			}
			finally
			{
				System.IDisposable disposable = ids as System.IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
			copyItem = LA.LS(this.O.GetInput("copyitemtooutputitem"), false);
		}
		private bool IsAllowed(qo value)
		{
			bool allowed;
			if (value.Equals(qo.select))
			{
				// Select handlers are skipped when IO.QY returns true for the context.
				allowed = !IO.QY(this.O);
			}
			else
			{
				allowed = true;
			}
			return allowed;
		}
		public void n(string name)
		{
			if (LA.ob(name, "select", true))
			{
				op = qo.select;
			}
			else if (LA.ob(name, "insert", true))
			{
				op = qo.insert;
			}
			else if (LA.ob(name, "update", true))
			{
				op = qo.update;
			}
			else if (LA.ob(name, "listviews", true))
			{
				op = qo.listviews;
			}
			else if (LA.ob(name, "listtables", true))
			{
				op = qo.listtables;
			}
			else if (LA.ob(name, "listcolumns", true))
			{
				op = qo.listcolumns;
			}
			else
			{
				op = qo.none;
			}
		}

		public string Info()
		{
			string info = J.d("e704");
			return info;
		}
	}
}
