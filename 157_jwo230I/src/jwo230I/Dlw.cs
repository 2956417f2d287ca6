using Ew=System.IO.TextReader;
using aF=System.Data.Common;
using System;
using System.Data.Common;
using System.Security.Cryptography.X509Certificates;

namespace jwo230I
{
	/// This class handles JSON responses from the REST service, keeping the
	/// reported total and the number of rows seen, and finishing rows whenever
	/// the ID path is reached.
	internal
	class Dlw : vA
	{
		/// The total number of rows, as reported by the response.
		private string totalText;

		/// The number of rows seen.
		private int rowCount;

		/// The path that holds the ID element.
		private string idPrefix;

		/// The ID path to watch for when receiving data.
		private string idPath;

		public
		Dlw
		(
			fbM factory
		) : base
		(
			factory
		)
		{
		}

		/// Gets the total row count reported by the response, or -1.
		public
		int
		S()
		{
			return Hw.Hg(totalText, -1);
		}

		/// Gets the number of rows seen in the data array.
		public
		int
		C()
		{
			return rowCount;
		}

		/// Sets up the ID path to watch for.
		public
		void
		f
		(
			string path
		)
		{
			if (! Hw.Fe(path))
			{
				idPrefix = vw.U(path, false);
				idPath = idPrefix + "/id";
			}
		}

		/// Tracks the total and the row count, and finishes the current row when
		/// the ID path is reached.
		public
		override
		void
		uA
		(
			string token
		)
		{
			if (this.U.W("/json/total") && ! Hw.Fe(B))
			{
				totalText = B;
			}

			if (token.Equals("}") && this.U.W("/json/data"))
			{
				rowCount++;
			}

			if (idPrefix != null && this.U.W(idPrefix))
			{
				try
				{
					ui();
					s.O(idPath);
				}
				catch (Exception)
				{
				}
			}

			base.uA(token);
		}
	}
}
