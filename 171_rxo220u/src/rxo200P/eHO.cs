/*
 * Binds to one file path and calls n() on its eZs when l() reports false. TO writes non-empty text
 * to that path through an HFs, and I/O failures surface as an eAA wrapping the original exception.
 */
using System;

namespace rxo200P
{
	internal sealed class eHO : eiP
	{
		private string path;

		public eHO(string path)
		{
			this.path = path;
			eZs file = new eZs(this.path);
			if (!file.l())
			{
				try
				{
					file.n();
				}
				catch (global::System.IO.IOException innerException)
				{
					throw new eAA(innerException);
				}
			}
		}

		public void TO(string text)
		{
			// A null or empty path or text makes TO return without opening the file.
			if (path == null || path.Length <= 0)
			{
				return;
			}
			if (text == null || text.Length <= 0)
			{
				return;
			}
			eZs file = new eZs(path);
			try
			{
				HFs writer = new HFs(file, true);
				writer.xv(eAg.lp(text));
				writer.Sq();
			}
			catch (Exception innerException)
			{
				throw new eAA(innerException);
			}
		}
	}
}
