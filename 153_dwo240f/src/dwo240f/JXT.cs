using System;
using System.Collections;
using MelmeTro;
using System.Collections.Generic;

namespace dwo240f
{
	///<summary>
	/// This transform converts values from a timestamp to a date value.
	/// </summary>
	internal class JXT : JXM {
		///<summary>
		/// Store the attr in a list.
		/// </summary>
		private JAM<string> timestampColumns = new JAM<string>();
		
		///<summary>
		/// Make sure we have everything that looks like a timestamp in a list.
		/// </summary>
		public override void TO(MelmeTro.RSBContext context) {
			// Columns of type 6 are treated as timestamps. They are matched by output name when
			// one is given, otherwise by column name, always lowercased.
			DDW[] cols = IO.G(context, context.GetInput("query:table")).x();
			for(int i = 0;i < cols.Length;i++)
			{
				DDW clm = cols[i];
				string anch = clm.U();
				// See if it is a timestamp.
				if(clm.b() == 6)
				{
					// Check the other.
					timestampColumns.Add(LA.Gh(clm.ML("other:OutputName"))?anch.ToLower():clm.ML("other:OutputName").ToLower());
				}
			}
		}
		
		///<summary>
		/// Convert all the values for the found timestamp columns
		/// to their converted counterparts.
		/// </summary>
		public override void Tq(MelmeTro.RSBItem item) {
			string nk;
			IEnumerator itNk = timestampColumns.GetEnumerator();
			try
			{
				while(itNk.MoveNext())
				{
					nk = (string)itNk.Current;
					string val = item.GetAttr(nk);
					// Double check, maybe we got no timestamp.
					if(!LA.Gh(val))
					{
						// Now we have a long and most not be an Emptytring.
						long stamp = long.Parse(val);
						Af ld = Af.Q(stamp, true);
						val = ld.ToString();
					}
					// Blank values are written back unchanged.
					item.SetAttr(nk, val);
				}
			}
			finally
			{
				IDisposable disposable = itNk as IDisposable;
				if(disposable != null)
				{
					disposable.Dispose();
				}
			}
		}
	}
}
