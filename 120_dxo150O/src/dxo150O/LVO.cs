/*
 * Implements one catch block inside a call, try, render or script element, and its default code
 * pattern is "*". M arms it with an exception, and Hl runs its child actions only when LDC.JJ
 * matches the exception's code against the pattern. While the children run, the error's message,
 * code and details are exposed through a pushed item. V then reports whether this block took the
 * error.
 */
namespace dxo150O
{
	using System;
	using Hashtable = System.Collections.Hashtable;

	internal sealed class LVO : Lxs
	{
		private bool handled;
		private LfN codeParam;
		private string code;
		private LVs errorItem;
		private string errorItemName = null;
		private CodedException error;
		private Lkm element;
		public LVO(Lkm node)
		{
			element = node;
			handled = false;
			LOq.R(element.w());
			LGU attributes;
			Lkk attribute;
			string name, value;
			if ((!element.w().J().Equals("call")) && (!element.w().J().Equals("try")) && (!element.w().J().Equals("render")) && (!element.w().J().Equals("script")))
			{
				throw new LVE("rsb:catch", "rsb:catch is not allowed as a child of " + element.w().b() + ".", element);
			}
			codeParam = new LfN("*", element);
			attributes = element.cbb.b();
			while (attributes.He())
			{
				attribute = (Lkk)attributes.HX();
				name = attribute.O();
				value = attribute.g();
				if (name.Equals("code"))
				{
					codeParam = new LfN(value, element);
				}
				else
				{
					throw new LVE("rsb:catch", "Unknown attribute " + name + ".", element);
				}
			}
		}
		public bool V()
		{
			bool result = handled;
			return result;
		}
		public void Hl(LOW context)
		{
			context.i();
			context.Va(element.cbd);
			string message;
			LVs current;
			LGY children;
			LGU iterator;
			Lkm child;
			Lxs action;
			if (error == null)
			{
				return;
			}
			// The pattern is evaluated once and reused, unless codeParam.M() is true, in which
			// case it is evaluated again on every run.
			if (codeParam.M() || (code == null))
			{
				code = codeParam.d(context);
			}
			if (!LDC.JJ(error.i(), code))
			{
				return;
			}
			handled = true;
			message = error.N();
			current = context.g();
			// The error item's name is allocated on first use and then kept, so later catches
			// refill the same item.
			if ((errorItem == null) || (this.errorItemName == null))
			{
				this.errorItemName = context.Q("_error");
				errorItem = context.J(this.errorItemName);
			}
			errorItem.vS("_description", message);
			errorItem.vS("_message", message);
			errorItem.vS("_code", error.i());
			errorItem.vS("_details", error.R());
			errorItem.Hz(current);
			context.VO(errorItem);
			try
			{
				children = element.Y();
				iterator = children.b();
				while (iterator.He())
				{
					child = (Lkm)iterator.HX();
					action = (Lxs)child.u;
					if (action != null)
					{
						action.Hl(context);
					}
				}
			}
			finally
			{
				// Runs even when a child throws, so the VO push above is paired with ll and the
				// error item is detached and reset for the next error.
				context.ll();
				errorItem.nu(null);
				errorItem.Ha();
			}
		}
		public void M(CodedException exception)
		{
			handled = false;
			error = exception;
		}
	}
}
