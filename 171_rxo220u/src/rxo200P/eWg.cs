/*
 * Opens a workbook from a file name or a stream through an eHH entry manager. Open loads the
 * workbook, relationship, shared-string and style parts in that order, and turns each eAA failure
 * into code 551. xR then selects a worksheet by name, reusing a loaded part or loading a new one.
 * The read methods require a current worksheet and pass it the shared-string or style part. n()
 * closes everything and reports close errors through GE with code 554 rather than throwing. The
 * RTF code page set through uN takes effect at the next Open.
 */
using System;

namespace rxo200P
{
	internal sealed class eWg : ekP, eWq
	{
		/// <summary>
		/// Non-null means a source is open: Open refuses with 555 while it is set, and n() returns
		/// at once while it is null.
		/// </summary>
		private eHH entryManager;

		private eic workbookPart;

		private eiZ relationshipPart;

		private eiN sharedStringPart;

		private eid worksheetPart;

		private eWF stylePart;

		/// <summary>
		/// Worksheet parts loaded since the last open, searched by name in xR; n() replaces it with
		/// a new empty list.
		/// </summary>
		private ePU worksheetParts;

		private ePN inputStream;

		private string fileName;

		/// <summary>
		/// Applied to the shared-string part only inside Open, so a value set through uN after
		/// opening affects the next open; it is 0 if never set.
		/// </summary>
		private int rtfCodePage;

		private eWq listener = null;

		public eWg(object b, object i) : base(i)
		{
			bool notListener = !(b is eWq);
			if (!notListener)
			{
				this.listener = (eWq)b;
			}
			this.worksheetParts = new ePU();
		}

		public void xR(string b)
		{
			bool hasName = !eAg.lS(b);
			if (!hasName)
			{
				// Thrown before any search when eAg.lS(b) is true.
				throw new eAA(553, "Please specify a sheet name");
			}
			for (int index = 0; index < this.worksheetParts.I(); index++)
			{
				eid part = (eid)this.worksheetParts.g(index);
				// Matches by eAg.lG against each cached part's l(); the first match becomes
				// current without reloading.
				if (eAg.lG(b, part.l()))
				{
					this.worksheetPart = part;
					return;
				}
			}
			// A name that is not cached is loaded, which needs an open source; otherwise
			// LoadWorksheet throws 551.
			LoadWorksheet(b);
		}

		public void xP(string b)
		{
			this.fileName = b;
			this.Open();
		}

		public void xG(ePN b)
		{
			// Clearing the name matters because Open tries fileName first, and n() leaves an
			// earlier name in place.
			this.fileName = null;
			this.inputStream = b;
			this.Open();
		}

		public void n()
		{
			if (entryManager == null)
			{
				return;
			}
			if (workbookPart != null)
			{
				// Each part is closed in its own try, so one failing close is reported and the
				// remaining parts are still closed.
				try
				{
					workbookPart.X();
				}
				catch (Exception ex)
				{
					GE(554, "Workbook part close error: " + eAA.m(ex));
				}
				workbookPart = null;
			}
			if (relationshipPart != null)
			{
				try
				{
					relationshipPart.X();
				}
				catch (Exception ex)
				{
					GE(554, "Workbook part close error: " + eAA.m(ex));
				}
				relationshipPart = null;
			}
			// Only the current worksheet part is closed here; the cache of worksheet parts is
			// reset so none is reused by the next package.
			this.worksheetParts = new ePU();
			if (this.worksheetPart != null)
			{
				try
				{
					this.worksheetPart.X();
				}
				catch (Exception ex)
				{
					GE(554, "Worksheet part close error: " + eAA.m(ex));
				}
				this.worksheetPart = null;
			}
			if (this.sharedStringPart != null)
			{
				try
				{
					this.sharedStringPart.X();
				}
				catch (Exception ex)
				{
					GE(554, "ShareString part close error: " + eAA.m(ex));
				}
				this.sharedStringPart = null;
			}
			if (stylePart != null)
			{
				try
				{
					stylePart.X();
				}
				catch (Exception ex)
				{
					GE(554, "Style part close error: " + eAA.m(ex));
				}
			}
			try
			{
				entryManager.g();
			}
			catch (Exception ex)
			{
				GE(554, "EntryManager close error: " + eAA.m(ex));
			}
			entryManager = null;
			if (inputStream != null)
			{
				try
				{
					inputStream.Sq();
				}
				catch (Exception ex)
				{
					GE(554, "InputStream close error: " + eAA.m(ex));
				}
			}
			// fileName is not cleared here; opening from a stream clears it.
			inputStream = null;
		}

		public bool V()
		{
			// Checks for a selected worksheet, so after Open but before xR this throws 551.
			this.EnsureOpen();
			bool result = this.worksheetPart.r();
			return result;
		}

		public int B()
		{
			this.EnsureOpen();
			int result = this.worksheetPart.W();
			return result;
		}

		public int h()
		{
			this.EnsureOpen();
			int result = this.worksheetPart.A();
			return result;
		}

		public string J()
		{
			this.EnsureOpen();
			string result = this.worksheetPart.r(stylePart);
			return result;
		}

		public string xE(int b)
		{
			this.EnsureOpen();
			string result = this.worksheetPart.V(b, stylePart);
			return result;
		}

		public string l()
		{
			this.EnsureOpen();
			string result = this.worksheetPart.A(this.sharedStringPart);
			return result;
		}

		public string k()
		{
			this.EnsureOpen();
			string result = this.worksheetPart.l(this.sharedStringPart);
			return result;
		}

		public override void GE(int b, string w)
		{
			bool noListener = listener == null;
			if (!noListener)
			{
				listener.GE(b, w);
			}
		}

		protected internal override string uN(eAq b)
		{
			if (b.k("Use1904"))
			{
				// Without an open workbook this returns "" rather than throwing.
				if (b.A() && workbookPart != null)
				{
					return workbookPart.r() ? "true" : "false";
				}
			}
			else if (b.k("Dimension"))
			{
				if (b.A() && this.worksheetPart != null)
				{
					return this.worksheetPart.d();
				}
			}
			else if (b.k("NamedRange"))
			{
				if (!b.A())
				{
					return workbookPart.o(b.d());
				}
			}
			else if (b.k("RTFCodePage"))
			{
				if (!b.A())
				{
					// Only stored here; Open hands it to the shared-string part.
					this.rtfCodePage = b.U();
				}
			}
			else
			{
				return base.uN(b);
			}
			return "";
		}

		private void EnsureOpen()
		{
			bool isOpen = !(this.worksheetPart == null);
			if (!isOpen)
			{
				throw new eAA(551, "Please open a file first");
			}
		}

		private void LoadWorksheet(string b)
		{
			bool hasFile = !(entryManager == null);
			if (!hasFile)
			{
				throw new eAA(551, "Please specify a file first");
			}
			// worksheetPart is assigned before t() runs, but it is added to the cache only after
			// t() succeeds, so xR never finds a part whose load failed.
			this.worksheetPart = entryManager.n(b, workbookPart, relationshipPart);
			try
			{
				this.worksheetPart.t();
			}
			catch (eAA ex)
			{
				throw new eAA(551, "Error loading worksheet part: " + ex.h());
			}
			this.worksheetParts.Add(this.worksheetPart);
		}

		private void Open()
		{
			if (entryManager != null)
			{
				// entryManager is set before any load step, so if any step below fails, n() must
				// run before a new Open can succeed.
				throw new eAA(555, "The component is busy, please close it first.");
			}
			// A non-empty file name wins over a stream when both are present.
			bool hasSource = !eAg.lS(this.fileName) || this.inputStream != null;
			if (!hasSource)
			{
				throw new eAA(552, "Please specify a file name");
			}
			this.entryManager = new eHH(((ekT)this).n);
			try
			{
				if (!eAg.lS(fileName))
				{
					this.entryManager.h(this.fileName);
				}
				else if (this.inputStream != null)
				{
					this.entryManager.U(this.inputStream);
				}
			}
			catch (eAA ex)
			{
				// Only eAA is caught and rewrapped with code 551 and the inner message from h();
				// other exceptions pass through unchanged.
				throw new eAA(551, "Error loading file: " + ex.h());
			}
			this.workbookPart = this.entryManager.I();
			try
			{
				this.workbookPart.t();
			}
			catch (eAA ex)
			{
				throw new eAA(551, "Error loading workbook part: " + ex.h());
			}
			this.relationshipPart = this.entryManager.c();
			try
			{
				this.relationshipPart.t();
			}
			catch (eAA ex)
			{
				throw new eAA(551, "Error loading relationship part: " + ex.h());
			}
			this.sharedStringPart = this.entryManager.V();
			try
			{
				// The stored code page is passed to the shared-string part before its t() call.
				this.sharedStringPart.I(this.rtfCodePage);
				this.sharedStringPart.t();
			}
			catch (eAA ex)
			{
				throw new eAA(551, "Error loading shareString part: " + ex.h());
			}
			this.stylePart = this.entryManager.s();
			try
			{
				this.stylePart.t();
			}
			catch (eAA ex)
			{
				throw new eAA(551, "Error loading style part:" + ex.h());
			}
		}
	}
}
