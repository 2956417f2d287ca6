using System;

namespace rxo200P
{
	internal sealed class eHe : eHW
	{
		private object syncRoot;

		private Hsi entryStream;

		public eHe(object source, object lockObject)
			: base(source, lockObject)
		{
			syncRoot = lockObject;
		}

		public void I(string name)
		{
			lock (syncRoot)
			{
				i = false;
				try
				{
					ePU entries = X();
					for (int index = 0; index < emy.I(); index++)
					{
						if (m(((HLP)entries.h(index)).A(), name, false))
						{
							f = 3;
							xi();
							xC(index);
							entryStream = (Hsi)emz.s(index);
							break;
						}
					}
				}
				catch (Exception ex)
				{
					// On any exception the entry list is cleared and the exception goes to m; f
					// ends at 1 whether or not a match was found.
					f = 1;
					emy.Clear();
					((eHF)this).d();
					m(ex);
				}
				f = 1;
			}
		}

		public int c(byte[] buffer, int offset, int count)
		{
			// Returns -1 when no entry is open or when the read raises an IOException.
			int num = -1;
			if (entryStream != null)
			{
				try
				{
					num = entryStream.Da(buffer, offset, count);
				}
				catch (global::System.IO.IOException ex)
				{
					m(ex);
				}
			}
			return num;
		}

		public void F()
		{
			try
			{
				if (entryStream != null)
				{
					entryStream.n(true);
					entryStream.k = 0;
					entryStream.Sq();
					entryStream = null;
					xO();
				}
			}
			catch (global::System.IO.IOException ex)
			{
				m(ex);
			}
		}
	}
}
