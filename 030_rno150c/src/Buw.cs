/*
 * Copies a file's contents into the context's current output rather than running them. The file
 * expression is evaluated at execution time and resolved either through its ~ form or relative to
 * the tag's base directory. The file is then read through a BgL connector in 10240-byte chunks,
 * each written to the output. Any failure inside the read is rethrown as an rsb:includec error
 * that names the file.
 */
using System;
using System.Windows.Forms;
using System.Data.Common;
using rs0150c;
using rs2150c;
using System.Security.Cryptography;

namespace rno150c
{
	internal sealed class Buw : BiF
	{
		private BCu tagNode;

		private Bug fileExpr;

		public Buw(BCu tag)
		{
			tagNode = tag;

			Bvo enumerator = tagNode.s.V();

			while (enumerator.fP())
			{
				BCY attribute = (BCY)enumerator.fT();

				string localName = attribute.U();

				string value = attribute.O();

				// Any attribute whose lowercased name starts with "file" or "document" sets the
				// expression. So "filename" also counts, and a later match replaces an earlier
				// one.
				if (localName.ToLower().StartsWith("file") || localName.ToLower().StartsWith("document"))
				{
					fileExpr = new Bug(value, tagNode);
				}
				else
				{
					throw new BYv("rsb:includec", "Unknown attribute " + localName + ".", tagNode);
				}
			}
		}

        public void fE(BDi context)
		{
            context.F();
			context.ms(tagNode.W);
			Biq output = context.m();
			// With no output the tag returns at once, before the missing-file check, so no error
			// is raised and nothing is opened.
			if (output == null)
			{
				return;
			}
			if (fileExpr == null)
			{
				throw new BYv("rsb:includec", "Missing file attribute.", tagNode);
			}
			string text = fileExpr.p(context);
			try
			{
				// A null or empty path writes nothing and raises no error.
				if (!(text == null) && !text.Equals(""))
				{
					string baseDir = tagNode.cic.d;
					// A path containing ~ is resolved by Bgn.l from the context alone. Otherwise
					// it is joined with baseDir when one is set, or used as given when it is not.
					if (text.IndexOf('~') != -1)
						text = Bgn.l(context, text);
					else if (baseDir != null)
						text = Bgn.l(context, baseDir, text);

					Biq file = null;
					try
					{
						BgS connector = new BgL(context);
						file = (Biq)connector.Jf(text, "r", false);
						byte[] array = new byte[10240];
						int num;
						// The loop ends when Jn returns zero or less. Only the num bytes actually
						// read are converted, so a short final read of, say, 300 bytes writes no
						// leftover buffer data.
						while ((num = file.Jn(array, 0, 10240)) > 0)
						{
							output.fT(Bok.V(array, 0, num));
						}
					}
					finally
					{
						try
						{
							// Close errors are swallowed so they cannot replace an exception from
							// the read.
							if (file != null)
								file.fJ();
						}
						catch (Exception)
						{
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Wraps read and resolution failures. The missing-attribute error above is thrown
				// outside this try and passes through unchanged.
				throw new BYv("rsb:includec", "Could not include file " + text + ". " + Boe.c(ex), tagNode);
			}
		}
	}
}
