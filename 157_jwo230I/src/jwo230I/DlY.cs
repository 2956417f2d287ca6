using Oq=System.IO.TextWriter;
using aF=System.Data.Common;
using System;
using System.Data.Common;
using System.Security.Cryptography.X509Certificates;

namespace jwo230I
{
	/// This class handles pushing rows to an in-memory table, and stops
	/// finishing once the response reports errors.
	internal
	class DlY : vq
	{
		/// Set once the response reports errors.
		private bool hasError = false;

		public
		DlY
		(
			fbM factory
		) : base
		(
			factory
		)
		{
		}

		/// Cleans up without finishing anything.
		public
		void
		e()
		{
			hasError = false;
			try
			{
				s.O();
			}
			catch (System.Exception)
			{
			}

			Z();
		}

		/// Notes whether the response reported errors, so an error is always an
		/// error.
		public
		override
		void
		uP
		(
			string message
		)
		{
			base.uP(message);
			hasError = hasError || this.U.W("/json/errors");
		}

		/// Called once all input has been loaded; skipped after an error.
		protected internal
		override
		void
		ui()
		{
			if (! hasError)
			{
				base.ui();
			}
		}
	}
}
