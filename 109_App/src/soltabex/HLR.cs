/*
 * Copies the contents of a file named by an expression into the context's output writer. The
 * constructor only records the expression. On each run, MB evaluates it, resolves the name and
 * streams the file in 10240-byte chunks, and any failure is rethrown as an HOM that names the
 * file.
 */
using System;
using System.Web;

namespace soltabex
{
	/// <summary>
	/// Represents the rsb:includec action.
	/// </summary>
	internal sealed class HLR : HOs
	{
		public HLR(HwB ele)
		{
			element = ele;

			HTF ai = element.l.l();
			while(ai.MP())
			{
				Hwj attr = (Hwj) ai.MQ();
				string attrname = attr.N();
				string val = attr.g();
				// Matching is by lowercased prefix, so "filename" or "Documents" also set the
				// expression, and a later match replaces an earlier one.
				if(attrname.ToLower().StartsWith("file") || attrname.ToLower().StartsWith("document"))
					fileExpr = new HvP(val, element);
				else 
					throw new HOM("rsb:includec", "Unknown attribute " + attrname + ".", element);
			}
		}

		public void MB(HLC cd) 
		{
			cd.H();
			cd.wd(element.cgg);

			HOO writer = cd.v();
			// With no writer the call ends before it even checks that a file was given.
			if(writer == null)
				return;
			if(fileExpr == null)
			{
				throw new HOM("rsb:includec", "Missing file attribute.", element);
			}
			string filename = fileExpr.Y(cd);
			try
			{
				if(filename == null || filename.Equals(""))
					return;
				string language = element.i.chj;

				if(filename.IndexOf('~') != -1)
				{
					filename = Hdi.z(cd, filename);
				}
				else if(language != null)
				{
					filename = Hdi.a(cd, language, filename);
				}
				HOO cs = null;
				try
				{
					Hdz ce = new HaH(cd);
					cs = (HOO) ce.ee(filename, "r", false);
					byte[] ch = new byte[10240];
					int count;
					while ((count = cs.eD(ch, 0, 10240)) > 0)
						writer.Mt(HwQ.Y(ch, 0, count));
				}
				finally
				{
					// Errors from closing are swallowed so they do not replace an error from the
					// read loop.
					try
					{
						if (cs != null)
							cs.xy();
					}
					catch (Exception)
					{
					}
				}
			}
			catch(Exception e)
			{
				throw new HOM("rsb:includec", "Could not include file "+filename+". "+Hwe.m(e), element);
			}
		}

        // This is the parameter (expression) to the rsb:includec action
        private HvP fileExpr;
        private HwB element;
    }
}
