/*
 * Emits element paths rather than values: each qualifying element becomes an output item with one
 * value under the key repeatelement. An element is pushed as this.h when apo's top entry is
 * positive and the path is in P or ARRAYS was set, otherwise as V when OBJECTS was set and V is
 * non-empty; the root is pushed as "/" when it closes. Text is ignored, and finished turns true
 * once apo is empty.
 */
using System;
using MelmeTro;

namespace dwo240f
{
	internal class VBW : OT
	{
		private bool finished;
		private bool emitObjects = false;
		private bool emitArrays = false;
		private JAC keyIndex = new JAC();
		protected internal JAC w = new JAC();
		public VBW(RSBContext context) : base(context)
		{
		}
		public override void Du(gEA<string> columns)
		{
			base.Du(columns);
			this.api.Clear();
			keyIndex = new JAC();
			keyIndex.j("repeatelement", 0);
		}
		public void n(string value)
		{
			if (value == null)
			{
				return;
			}
			// The value is a comma list matched case-insensitively, for example "objects,arrays"
			// turns both on; unknown words are ignored and flags are never cleared.
			string[] parts = LA.NS(value.ToUpper(), ",");
			foreach (string part in parts)
			{
				if (part.Equals("OBJECTS"))
				{
					emitObjects = true;
				}
				else if (part.Equals("ARRAYS"))
				{
					emitArrays = true;
				}
			}
		}
		public bool i()
		{
			return finished;
		}
		public override void DO(string text)
		{
		}
		public override void q(string uri, string name, string localName, bool empty)
		{
			if (this.u != null)
			{
				return;
			}
			finished = false;
			try
			{
				base.q(uri, name, localName, empty);
				if (apo.i(apo.c() - 1) > 0)
				{
					string path = this.h.ToString();
					if (P.ContainsKey(path) || emitArrays)
					{
						PushValue(path);
					}
				}
				else if (emitObjects && V.Length > 0)
				{
					PushValue(V);
				}
			}
			catch (Exception ex)
			{
				this.u = ex;
			}
		}
		public override void A(string uri, string name, string localName, bool empty)
		{
			if (this.u != null)
			{
				return;
			}
			try
			{
				if (emitObjects && apo.c() == 1 && V.Length == 0)
				{
					PushValue("/");
				}
			}
			catch (Exception ex)
			{
				this.u = ex;
			}
			// Called outside the try, so the base still closes the element after a failed push.
			base.A(uri, name, localName, empty);
			if (apo.c() == 0)
			{
				finished = true;
			}
		}
		protected internal override void Dk(string text)
		{
		}
		private void PushValue(string value)
		{
			JAL values = new JAL();
			values.Add(value);
			RSBItem item = apy.GetOutputItem();
			item.UseVectorItem(true);
			item.SetValues(values);
			item.SetKeyIndex(keyIndex);
			if (aqa == null)
			{
				apy.PushItem();
			}
			else
			{
				aqa.gY(apy);
			}
		}
	}
}
