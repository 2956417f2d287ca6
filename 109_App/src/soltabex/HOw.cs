/*
 * Catches errors whose code matches a pattern and runs its child handlers with an error item that
 * carries _description, _message, _code and _details. The owner passes the error in through X,
 * calls MB, then reads k to see whether this catcher took it.
 */
using System;
namespace soltabex
{
	
	internal sealed class HOw : HOs
	{
		private bool caught;
		private HvP codeParam;
		private System.String code;
		private Hvs errorItem;
		private HOu error;
		private HwB element;
		private System.String errorItemName = null;

		public HOw(HwB caller)
		{
			element = caller;
			caught = false;
			HLy.p(element.v());
			// Only call, try, render or script parents are allowed.
			if (!(element.v().I().Equals("call") || element.v().I().Equals("try") || element.v().I().Equals("render") || element.v().I().Equals("script")))
			{
				throw new HOM("rsb:catch", "rsb:catch is not allowed as a child of " + element.v().g() + ".", element);
			}
			codeParam = new HvP("*", element);
			HTF it = element.l.l();
			while (it.MP())
			{
				Hwj param = (Hwj) it.MQ();
				System.String key = param.N();
				System.String value = param.g();
				if (key.Equals("code"))
				{
					codeParam = new HvP(value, element);
				}
				else
				{
					throw new HOM("rsb:catch", "Unknown attribute " + key + ".", element);
				}
			}
		}

		public bool k()
		{
			return caught;
		}

		public void MB(HLC caller)
		{
			caller.H();
			caller.wd(element.cgg);
			if (error == null)
			{
				return;
			}
			// When p() is true the code pattern is evaluated again on each run; otherwise the
			// first result is cached.
			if (codeParam.p() || this.code == null)
			{
				this.code = codeParam.Y(caller);
			}
			if (Hdi.YU(error.v(), this.code))
			{
				caught = true;
				System.String message = error.p();
				Hvs current = caller.b();
				// The error item is created once and reused; the finally clears it and undoes the
				// wL call.
				if (!(errorItem != null && errorItemName != null))
				{
					errorItemName = caller.wt("_error");
					errorItem = caller.ww(errorItemName);
				}
				errorItem.hG("_description", message);
				errorItem.hG("_message", message);
				errorItem.hG("_code", error.v());
				errorItem.hG("_details", error.E());
				errorItem.Ah(current);
				caller.wL(errorItem);
				try
				{
					HTF children = element.d().l();
					while (children.MP())
					{
						HwB child = (HwB) children.MQ();
						HOs handler = (HOs) child.e;
						if (handler != null)
						{
							handler.MB(caller);
						}
					}
				}
				finally
				{
					caller.W();
					errorItem.Ax(null);
					errorItem.Mh();
				}
			}
		}

		public void X(HOu error)
		{
			caught = false;
			this.error = error;
		}
	}
}
