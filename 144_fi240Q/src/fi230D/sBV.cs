/*
 * Passes written bytes to a wrapped szC through Q with a false flag; vve makes a zero-length Q
 * call with a true flag, then calls Pl when constructed with copied set.
 */
using System;

namespace fi230D
{
	internal sealed class sBV : CDB
	{

		// ..................................................................

		/// <summary> sBV.voK(int) </summary>
		public override void voK(int b)
		{

			// Use gA to send
			this.gA(new byte[1] { (byte) b }, 0, 1);

		}

		// ..................................................................

		/// <summary> sBV.gA(byte[], int, int) </summary>
		public override void gA(byte[] b, int off, int len)
		{

			// Forward
			_http.Q(b, off, len, false);
		}

		// ..................................................................

		/// <summary> sBV.vve() </summary>
		public override void vve()
		{

			// Failures of the final Q call reach callers as an sEu wrapping the original
			// exception.
			try
			{

				// Close
				_http.Q(CiM.c, 0, 0, true);
			}
			catch (Exception ex)
			{
				throw new sEu(ex);
			}
			finally
			{
				// Pl runs whether or not the final call threw.
				if (_copied)
					_http.Pl();
			}

		}

		// ..................................................................

		/// <summary> sBV.sBV() </summary>
		public sBV(szC http, bool copied)
		{
			_http = http;
			_copied = copied;
		}

		// ..................................................................

		#region fields
		#region Internals

		private szC _http;
		private bool _copied = false;

		#endregion
		#endregion
	}
}
