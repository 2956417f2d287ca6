/*
 * Holds a list of WAV lists plus a current list and a position, which l resets together.
 */
using System.Collections;
using System.Collections.Generic;

namespace rxo200P
{
	internal sealed class WAM
	{
		private IList<WAV> current;

		public void l()
		{
			groups.Clear();
			current = null;
			position = 0;
		}

		private IList<IList<WAV>> groups = new List<IList<WAV>>();
		private int position = 0;
	}
}
