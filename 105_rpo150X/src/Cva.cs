/*
 * Streams formatter output: DF writes the text from Ub for context.kk(), Un the text formatted for
 * each item, and DY the text from mo, each pushed out at once through Flush.
 */
using System;

namespace rpo150X
{
	/// <summary>
	/// Writes the text produced by a formatter for the header, each item
	/// and the footer to the response.
	/// </summary>
	internal sealed class Cva : Cqa , CqS
	{
		private Ceg formatter=null;
		private CMH buffer=new CMH();
		
		public Cva (Ceg itemFormatter)
		{
			formatter=itemFormatter;
		}
		
		public void Un (Caa context,  Col item)
		{
			Cay wrapper=new Cay(item);
			wrapper.k(false);
			String text=formatter.DR(wrapper);
			if (text!=null && !text.Equals(""))
			{
				buffer.Tb(text);
				Flush(context);
			}
		}
		
		public void DY (Caa context)
		{
			String text=formatter.mo();
			if (text!=null && !text.Equals(""))
			{
				buffer.Tb(text);
				Flush(context);
			}
		}
		
		private void Flush (Caa context)
		{
			try
			{
				// The buffer is replaced after every write. When there is no btj stream, the text
				// is dropped rather than kept for a later flush.
				byte[] bytes=CTf.B(buffer.ToString());
				if (context.btj!=null)
				{
					context.btj.Gv(bytes);
					context.btj.DD();
				}
				buffer=new CMH();
			}
			catch (Exception ex)
			{
				throw new CoT("rsb:repsonse", "Unable to write to the response."
				+ "The write failed because of the following error."+Cyk.u(ex));
			}
		}
		
		public void Um (Caa context,  CoT error)
		{
			// Errors are not rendered into the output; they propagate to the caller.
			throw error;
		}
		
		public void DF (Caa context)
		{
			String text=formatter.Ub(new Cay(context.kk()), null);
			if (text!=null && !text.Equals(""))
			{
				buffer.Tb(text);
				Flush(context);
			}
		}
	}
}
