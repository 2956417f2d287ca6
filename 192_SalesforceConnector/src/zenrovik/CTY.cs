/*
 * Runs one operation for an item. qG stores the item, then C chooses the operation from the "_op"
 * property and creates an instance of each registered handler type that matches it. Each handler's
 * jB runs, then BX does the work through target or a subclass override, then each handler's jI
 * runs. Rows passed to uj go through the handlers, and a row that no handler reports as handled is
 * optionally copied to the output item and emitted with jh.
 */
using System;

namespace zenrovik
{
	internal partial class CTY : nu, bL
	{
		protected internal XRV V = null;

		private nu target = null;

		/// <summary>
		/// The type and operation maps share an id taken from handlerIds.jI, which U then adds to
		/// handlerIds.
		/// </summary>
		private XTw<int, Type> handlerTypes = new XTw<int, Type>();

		private XTw<int, OJ> handlerOperations = new XTw<int, OJ>();

		private XbT<int> handlerIds = new XbT<int>();

		/// <summary>
		/// OJ.d means no operation has been chosen yet, so C reads it from "_op".
		/// </summary>
		private OJ currentOperation = OJ.d;

		private hkk<Ckf> handlers = new hkk<Ckf>();

		private bool copyItemToOutput = false;

		public CTY()
		{
		}

		public virtual void qG(XRV item)
		{
			V = item;
			C();
			XbR<Ckf> enumerator = handlers.D();
			try
			{
				while (enumerator.MoveNext())
				{
					enumerator.Current.jB(V);
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			BX();
			enumerator = handlers.D();
			try
			{
				while (enumerator.MoveNext())
				{
					enumerator.Current.jI(item);
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
		}

		public virtual void BX()
		{
			if (target == null)
			{
				// The base BX needs target; with none set it throws, so subclasses such as CTd
				// override it.
				throw CTf.K("You must override this method.");
			}
			V.XX(target, V.yz(), this);
		}

		public void uj(XVs row)
		{
			bool handled = false;
			XbR<Ckf> enumerator = handlers.D();
			try
			{
				while (enumerator.MoveNext())
				{
					// jE runs for every handler reached, but jS only when Bq is true. BT marks the
					// row handled, and Bu stops the remaining handlers.
					Ckf handler = enumerator.Current;
					handler.jE(row);
					if (handler.Bq())
					{
						handler.jS(row);
						if (handler.BT())
						{
							handled = true;
						}
						if (handler.Bu())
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
					((IDisposable)enumerator).Dispose();
				}
			}
			// An unhandled row is copied into V.jV() only when copyitemtooutputitem is true, and
			// is emitted with jh either way.
			if (!handled)
			{
				if (copyItemToOutput)
				{
					CTT.H(row, V.jV());
				}
				V.jh();
			}
		}

		public void U(Type type, OJ operation)
		{
			int id = handlerIds.jI();
			handlerTypes.qS(id, type);
			handlerOperations.qS(id, operation);
			handlerIds.Add(id);
		}

		public void C()
		{
			if (currentOperation == OJ.d)
			{
				F(V.yz().LS("_op"));
			}
			foreach (int id in handlerIds)
			{
				// A handler is added only if its operation matches, the operation is supported,
				// and no instance of that exact type is already in the list, so repeated C calls
				// add no duplicates.
				if (handlerOperations.Pz(id).Equals(currentOperation) && IsOperationSupported(currentOperation) && !CTT.Y(handlers.K(), handlerTypes.Pz(id)))
				{
					handlers.Add((Ckf)CTT.J(handlerTypes.Pz(id)));
				}
			}
			copyItemToOutput = fb.hk(V.Lw("copyitemtooutputitem"), false);
		}

		private bool IsOperationSupported(OJ operation)
		{
			// OJ.e, which F sets for "select", is supported only when OP.Gk(V) is false.
			if (operation.Equals(OJ.e))
			{
				return !OP.Gk(V);
			}
			return true;
		}

		public void F(string operationName)
		{
			if (fb.nk(operationName, "select", true))
			{
				currentOperation = OJ.e;
			}
			else if (fb.nk(operationName, "insert", true))
			{
				currentOperation = OJ.g;
			}
			else if (fb.nk(operationName, "update", true))
			{
				currentOperation = OJ.f;
			}
			else if (fb.nk(operationName, "listviews", true))
			{
				currentOperation = OJ.h;
			}
			else if (fb.nk(operationName, "listtables", true))
			{
				currentOperation = OJ.n;
			}
			else if (fb.nk(operationName, "listcolumns", true))
			{
				currentOperation = OJ.i;
			}
			else
			{
				// A name matching none of the listed operations resets the operation to OJ.d.
				currentOperation = OJ.d;
			}
		}

		public string uc()
		{
			string result = "";
			return result;
		}
	}
}
