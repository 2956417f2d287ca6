/*
 * Runs the child nodes of a catch element only when the error handed to it matches the element's
 * code pattern. The constructor accepts only a `code` attribute and defaults the pattern to `*`. A
 * caller passes the error through SetError, which also clears Matched, and then calls Execute. On
 * a match, Execute fills a reused error item, pushes it on the context, runs each child, and
 * unwinds in a finally block. IsMatched then reports the result.
 */
using System;
using mpq150Q;
using mSI150I;

namespace App.Channels
{
	internal sealed class CatchHandler : mPN
	{
		private bool Matched;

		private mSS CodeParameter;

		private string Code;

		private mAN ErrorItem;

		private XmlBuildException Error;

		private mUf Element;

		private string ErrorVariableName = null;

		public CatchHandler(mUf node)
		{
			this.Element = node;
			this.Matched = false;
			mOc.h(this.Element.k());
			string localName = this.Element.k().x();
			// Only these four parent local names are accepted; any other parent makes construction
			// throw mAU.
			bool flag = localName.Equals("call") || localName.Equals("try") || localName.Equals("render") || localName.Equals("script");
			if (!flag)
			{
				throw new mAU("rsb:catch", "rsb:catch is not allowed as a child of " + this.Element.k().I() + ".", this.Element);
			}
			this.CodeParameter = new mSS("*", this.Element);
			MapCursor cursor = this.Element.cbg.k();
			while (cursor.vU())
			{
				mUT attribute = (mUT)cursor.vr();
				string name = attribute.k();
				string value = attribute.u();
				bool flag2 = name.Equals("code");
				if (flag2)
				{
					this.CodeParameter = new mSS(value, this.Element);
				}
				else
				{
					throw new mAU("rsb:catch", "Unknown attribute " + name + ".", this.Element);
				}
			}
		}

		public bool IsMatched()
		{
			bool matched = this.Matched;
			return matched;
		}

		public void Execute(mOO context)
		{
			context.y();
			context.nb(this.Element.cbm);
			bool flag = this.Error == null;
			if (!flag)
			{
				// Code is evaluated once and cached when CodeParameter.l() is false; otherwise it
				// is evaluated again on every run.
				bool flag2 = !this.CodeParameter.l() && this.Code != null;
				if (!flag2)
				{
					this.Code = this.CodeParameter.u(context);
				}
				flag2 = !mwP.Wc(this.Error.G(), this.Code);
				if (!flag2)
				{
					this.Matched = true;
					string rhs = this.Error.k();
					mAN parent = context.b();
					// The variable name and error item are created on the first match and reused
					// by later matches.
					flag2 = (this.ErrorItem != null && this.ErrorVariableName != null);
					if (!flag2)
					{
						this.ErrorVariableName = context.t("_error");
						this.ErrorItem = context.l(this.ErrorVariableName);
					}
					this.ErrorItem.Hs("_description", rhs);
					this.ErrorItem.Hs("_message", rhs);
					this.ErrorItem.Hs("_code", this.Error.G());
					this.ErrorItem.Hs("_details", this.Error.c());
					this.ErrorItem.vw(parent);
					context.nS(this.ErrorItem);
					try
					{
						ObjectList children = this.Element.V();
						MapCursor cursor = children.k();
						while (cursor.vU())
						{
							mUf childNode = (mUf)cursor.vr();
							mPN child = (mPN)childNode.cbp;
							bool flag3 = child != null;
							if (flag3)
							{
								child.Execute(context);
							}
						}
					}
					finally
					{
						context.Al();
						this.ErrorItem.vK(null);
						this.ErrorItem.vv();
					}
				}
			}
		}

		public void SetError(XmlBuildException e)
		{
			this.Matched = false;
			this.Error = e;
		}
	}
}
