/*
 * Copies a file's content verbatim into the current output: Hl evaluates and resolves the path the
 * same way as the script include, then streams the file through LkD.R into the output in chunks.
 */
using System;
namespace dxo150O
{
	internal sealed class LOf : Lxs
	{
		private Lkm element;
		private LfN fileExpression;

		public void Hl(LOW context)
		{
			context.i();
			context.Va(element.cbd);
			LxZ output = context.U();
			// Without an output, Hl returns before the missing-file check, so nothing is reported.
			if (output == null)
				return;
			if (fileExpression == null)
			{
				throw new LVE("rsb:includec", "Missing file attribute.", element);
			}
			string path = fileExpression.d(context);
			try
			{
				if (path != null && !path.Equals(""))
				{
					string basePath = element.m.cch;
					if (path.IndexOf('~') != -1)
					{
						path = LDC.U(context, path);
					}
					else if (basePath != null)
					{
						path = LDC.i(context, basePath, path);
					}
					LxZ stream = null;
					try
					{
						LDA fileSystem = new LDh(context);
						stream = (LxZ) fileSystem.pH(path, "r", false);
						byte[] buffer = new byte[10240];
						int count = 0;
						// Reads up to 10240 bytes per pass until pq returns zero or less; for
						// example, a 25000-byte file takes three passes of 10240, 10240 and 4520
						// bytes.
						while ((count = stream.pq(buffer, 0, 10240)) > 0)
						{
							output.HX(LkD.R(buffer, 0, count));
						}
					}
					finally
					{
						try
						{
							// Close errors are swallowed so they cannot hide an exception from the
							// copy.
							if (stream != null)
							{
								stream.Hp();
							}
						}
						catch (System.Exception)
						{
						}
					}
				}
			}
			catch (System.Exception ex)
			{
				throw new LVE("rsb:includec", "Could not include file " + path + ". " + LkV.U(ex), element);
			}
		}

		public LOf(Lkm node)
		{
			element = node;
			for (LGU iterator = element.cbb.b(); iterator.He(); )
			{
				Lkk attribute = (Lkk) iterator.HX();
				string name = attribute.O();
				string text = attribute.g();
				if (name.ToLower().StartsWith("file") || name.ToLower().StartsWith("document"))
				{
					fileExpression = new LfN(text, element);
				}
				else
				{
					throw new LVE("rsb:includec", "Unknown attribute " + name + ".", element);
				}
			}
		}
	}
}
