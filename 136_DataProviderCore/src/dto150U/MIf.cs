/*
 * Implements rsb:includec: the bytes of a file are copied into the context's output stream without
 * being run as a script. The path is evaluated at run time and resolved as in rsb:include, through
 * MjI.U for '~' paths or against the node's base directory. The file is opened through Mjo and
 * read in 10240-byte chunks until KB returns zero or less.
 */
namespace dto150U
{
	using System;

	internal sealed class MIf : MQt
	{
		private Max file = null;
		private MHH node;

		public MIf(MHH a)
		{
			node = a;
			Mxl attributes = node.cgk.V();
			while (attributes.GT())
			{
				MHv attribute = (MHv)attributes.Gj();
				string name = attribute.d();
				string value = attribute.l();
				if (name.ToLower().StartsWith("file") || name.ToLower().StartsWith("document"))
				{
					this.file = new Max(value, node);
				}
				else
				{
					throw new MfY("rsb:includec", "Unknown attribute " + name + ".", node);
				}
			}
		}

		public void oE(MIw context)
		{
			context.a();
			context.Ai(node.cgm);
			MfE output = context.l();
			// With no output stream nothing is copied, and the file attribute is not even checked.
			if (output == null)
			{
				return;
			}
			if (this.file == null)
			{
				throw new MfY("rsb:includec", "Missing file attribute.", node);
			}
			string path = this.file.W(context);
			try
			{
				// A null or empty evaluated path is ignored without an error.
				if ((path != null) && (!path.Equals("")))
				{
					MfE input = null;
					string baseDir = node.cgp.chr;
					if (path.IndexOf('~') != -1)
					{
						path = MjI.U(context, path);
					}
					else if (baseDir != null)
					{
						path = MjI.V(context, baseDir, path);
					}
					try
					{
						Mjr opener = new Mjo(context);
						input = (MfE)opener.Kf(path, "r", false);
						byte[] buffer = new byte[10240];
						int read;
						while ((read = input.KB(buffer, 0, 10240)) > 0)
						{
							// Only the bytes read in this pass are converted, so a short final
							// chunk carries no stale data.
							output.oR(MHK.N(buffer, 0, read));
						}
					}
					finally
					{
						try
						{
							// Errors while closing are swallowed so they cannot hide a read error.
							if (input != null)
							{
								input.GD();
							}
						}
						catch (Exception)
						{
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Any failure while opening or reading is rethrown as MfY with the path in the
				// message.
				throw new MfY("rsb:includec", "Could not include file " + path + ". " + MHQ.O(ex), node);
			}
		}
	}
}
