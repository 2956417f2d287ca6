/*
 * Handles an error passed in by its owner: the owner calls a with the error, then runs DC, then
 * reads g. The constructor accepts only a call, try, render or script parent and only a code
 * attribute, which defaults to "*". When the error's code matches the filter through Ceq.LR, DC
 * marks the error handled and fills an error item with description, message, code and details. It
 * then pushes that item, runs the child tags and pops it again.
 */
using EvdeFen.ODBCm.PowerShell;
using EvdeFen.ODBCm;


using System;
using System.Management.Automation;
using System.Xml.XPath;

namespace rpo150X
{
	internal sealed class Coe : Cql
	{
		private bool handled;

		private CSS codeFilter;

		private string code;

		private Col errorItem;

		private CoT error;

		private CyH element;

		private string errorItemName = null;

		public Coe(CyH b)
		{
			this.element = b;
			this.handled = false;
			Cad.d(this.element.a());
			bool flag = !this.element.a().e().Equals("call") && !this.element.a().e().Equals("try") && !this.element.a().e().Equals("render") && !this.element.a().e().Equals("script");
			if (flag)
			{
				throw new Coy("rsb:catch", "rsb:catch is not allowed as a child of " + this.element.a().Q() + ".", this.element);
			}
			this.codeFilter = new CSS("*", this.element);
			CHi attributes = this.element.clg.g();
			while (attributes.Do())
			{
				Cyv attribute = (Cyv)attributes.DL();
				string text = attribute.B();
				string text2 = attribute.g();
				flag = text.Equals("code");
				if (flag)
				{
					this.codeFilter = new CSS(text2, this.element);
				}
				else
				{
					throw new Coy("rsb:catch", "Unknown attribute " + text + ".", this.element);
				}
			}
		}

		public bool g()
		{
			return this.handled;
		}

		public void DC(Caa p)
		{
			p.u();
			p.OX(this.element.clj);
			bool flag = this.error == null;
			if (!flag)
			{
				// The code filter is evaluated once and then reused, unless codeFilter.M() holds,
				// in which case it is evaluated on every call.
				flag = (!this.codeFilter.M() && this.code != null);
				if (!flag)
				{
					this.code = this.codeFilter.Q(p);
				}
				flag = !Ceq.LR(this.error.a(), this.code);
				if (!flag)
				{
					this.handled = true;
					string text = this.error.M();
					Col col = p.kA();
					// The error item is created on the first match and reused afterwards.
					flag = (this.errorItem != null && this.errorItemName != null);
					if (!flag)
					{
						this.errorItemName = p.l("_error");
						this.errorItem = p.r(this.errorItemName);
					}
					this.errorItem.UZ("_description", text);
					this.errorItem.UZ("_message", text);
					this.errorItem.UZ("_code", this.error.a());
					this.errorItem.UZ("_details", this.error.h());
					this.errorItem.Gp(col);
					p.z(this.errorItem);
					try
					{
						CHM children = this.element.r();
						CHi iterator = children.g();
						while (iterator.Do())
						{
							CyH child = (CyH)iterator.DL();
							Cql tag = (Cql)child.b;
							flag = (tag != null);
							if (flag)
							{
								tag.DC(p);
							}
						}
					}
					finally
					{
						// Pops the pushed error item and clears it, even when a child tag throws.
						p.kF();
						this.errorItem.Gq(null);
						this.errorItem.DA();
					}
				}
			}
		}

		public void a(CoT b)
		{
			// Resets handled so that a result from an earlier error does not carry over.
			this.handled = false;
			this.error = b;
		}
	}
}
