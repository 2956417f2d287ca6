/*
 * Base Bx processor that runs SCj handlers around a request. rn stores dBParms in L and creates
 * the handlers registered for the current operation. It then calls each handler's OX, runs bn, and
 * calls each handler's OH. rz passes each result item through the handlers and writes it out
 * unless one of them suppresses it. Handler types must be registered with s before rn, because U
 * reads the registry there.
 */
using System;

namespace ehp200V
{
	internal partial class SKp : Bx, aM
	{
		private gna<int, Type> handlerTypes;

		private gna<int, WM> handlerOperations;

		private gYp<int> handlerIds;

		protected internal gMn L;

		private Bx innerProcessor;

		private WM currentOperation;

		private nKT<SCj> handlers;

		/// <summary>
		/// Read from "copyitemtooutputitem" in U; when true, rz copies each item into L.Mn() before
		/// My.
		/// </summary>
		private bool copyItemToOutput = false;

		public SKp()
		{
			handlerTypes = new gna<int, Type>();
			handlerOperations = new gna<int, WM>();
			handlerIds = new gYp<int>();
			currentOperation = WM.NONE;
			handlers = new nKT<SCj>();
		}

		public virtual void rn(gMn dBParms)
		{
			L = dBParms;
			U();
			foreach (SCj item in handlers.o())
			{
				item.OX(L);
			}
			bn();
			foreach (SCj item2 in handlers.o())
			{
				item2.OH(dBParms);
			}
		}

		/// <summary>
		/// Throws unless innerProcessor is set; otherwise it passes innerProcessor, L.Md() and this
		/// to L.dW.
		/// </summary>
		public virtual void bn()
		{
			if (innerProcessor == null)
			{
				throw SKQ.E("You must override this method.");
			}
			L.dW(innerProcessor, L.Md(), this);
		}

		/// <summary>
		/// Each handler gets the item through Oi. Only those whose bA is true also get OW; then a
		/// true be suppresses output and a true bV stops the loop. When output is suppressed, the
		/// item is neither copied nor finished with My.
		/// </summary>
		public void rz(gfd xmlDoc)
		{
			bool flag = false;
			foreach (SCj item in handlers.o())
			{
				item.Oi(xmlDoc);
				if (!item.bA())
				{
					continue;
				}
				item.OW(xmlDoc);
				if (item.be())
				{
					flag = true;
				}
				if (item.bV())
				{
					break;
				}
			}
			if (flag)
			{
				return;
			}
			if (copyItemToOutput)
			{
				SKT.w(xmlDoc, L.Mn());
			}
			L.My();
		}

		public void s(Type t, WM operation)
		{
			// The new id is handlerIds.L() at the time of the call, and the type and operation are
			// stored under it.
			int num = handlerIds.L();
			handlerTypes.B(num, t);
			handlerOperations.B(num, operation);
			handlerIds.Add(num);
		}

		public void U()
		{
			if (currentOperation == WM.NONE)
			{
				I(L.Md().HX("_op"));
			}
			foreach (int item in handlerIds)
			{
				// A handler is added when its operation matches and is enabled and no handler of
				// exactly its type is present, so repeated calls do not duplicate handlers.
				if (handlerOperations.c(item).Equals(currentOperation) && IsOperationEnabled(currentOperation) && !SKT.x(handlers.L(), handlerTypes.c(item)))
				{
					handlers.Add((SCj)SKT.G(handlerTypes.c(item)));
				}
			}
			copyItemToOutput = dZ.Ij(L.Wu("copyitemtooutputitem"), false);
		}

		private bool IsOperationEnabled(WM operation)
		{
			if (operation.Equals(WM.SELECT))
			{
				// SELECT handlers are skipped when the connection's Tu() is true.
				return !((bx)L.Hn("connection")).Tu();
			}
			return true;
		}

		public void I(string op)
		{
			// Each match goes through dZ.gT with true as the third argument; an unrecognised op
			// gives NONE.
			if (dZ.gT(op, "select", true))
			{
				currentOperation = WM.SELECT;
			}
			else if (dZ.gT(op, "insert", true))
			{
				currentOperation = WM.INSERT;
			}
			else if (dZ.gT(op, "update", true))
			{
				currentOperation = WM.UPDATE;
			}
			else if (dZ.gT(op, "listviews", true))
			{
				currentOperation = WM.LISTVIEWS;
			}
			else if (dZ.gT(op, "listtables", true))
			{
				currentOperation = WM.LISTTABLES;
			}
			else if (dZ.gT(op, "listcolumns", true))
			{
				currentOperation = WM.LISTCOLUMNS;
			}
			else
			{
				currentOperation = WM.NONE;
			}
		}

		public string rl()
		{
			return "";
		}
	}
}
