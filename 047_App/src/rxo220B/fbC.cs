/*
 * Reads a spreadsheet package from a file path or a stream. Opening loads the workbook,
 * relationship, shared-string and style parts, and worksheet parts are loaded later by name and
 * cached so a name chosen again reuses its object. Calls must go open, select a sheet, query, then
 * close. Closing releases the parts so another package can be opened. Errors raised while closing
 * are passed to the optional handler instead of being thrown.
 */
using System;

using CoreUtil = rxo220B.pEG;


namespace rxo220B
{
	internal class fbC : fbq
	{
		#region Private Fields

		// Outer Object
		private object outerObj;
		// Work Object
		private fkn entryMgr;
		private fDx wbkNow;
		private fDY relNow;
		private fDm sharedStrPrt;
		private fDG sheNow;
		private fDa stlPrt;
		// The object list
		private RoC sheetList;
		// The input stream
		private oSR InputStrm;
		// Work path of the file
		private String filNam;
		// Work data of RTF coding
		private int dftCde;

		/// <summary>
		/// This is set only when the constructor's first argument is an fbq; otherwise Up discards
		/// every message.
		/// </summary>
		private fbq errHandler = null;

		#endregion

		#region Constructor/Destructor

		public fbC(Object hkrObj, Object orgObj)
		{
			if (hkrObj is fbq)
			{
				errHandler = (fbq)hkrObj;
			}
			sheetList = new RoC();
			this.outerObj = orgObj;
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Selects the current sheet. It first looks through the cached sheets, compared by
		/// CoreUtil.Dq, and makes a match current without reloading it. On no match it loads the
		/// part, which needs an open package. An empty name throws 553 before any lookup.
		/// </summary>
		public void N(String nam)
		{
			if (CoreUtil.ry(nam))
			{
				throw new fkZ(553, "Please specify a sheet name");
			}
			//1. Try to find for sheet object
			fDG shNow;
			for (int i = 0; i < sheetList.Y(); i++)
			{
				shNow = (fDG)sheetList.h(i);
				if (CoreUtil.Dq(nam, shNow.R()))
				{
					//Found
					sheNow = shNow;
					return;
				}
			}
			//2. If not found, load the worksheet part
			this.LoadSheet(nam);
		}

		public void F(String tgpNam)
		{
			filNam = tgpNam;
			Open();
		}

		/// <summary>
		/// Clearing filNam is needed because Open prefers a non-empty path over the stream; without
		/// it, a path left from an earlier F call would win.
		/// </summary>
		public void q(oSR inStrm)
		{
			filNam = null;
			InputStrm = inStrm;
			Open();
		}

		/// <summary>
		/// Does nothing unless a package is open. Parts are closed one after another, and a failure
		/// is reported through Up with 554 and closing goes on. The entry manager and input stream
		/// are released last, so a later Open sees entryMgr as null and is not refused as busy.
		/// </summary>
		public void A()
		{
			Exception ex;
			if (null != entryMgr)
			{
				if (null != wbkNow)
				{
					try
					{
						wbkNow.R();
					}
					catch (Exception exe)
					{
						ex = exe;
						Up(554, "Workbook part close error: " + CoreUtil.Ov(ex));
					}
					wbkNow = null;
				}
				if (null != relNow)
				{
					try
					{
						relNow.R();
					}
					catch (Exception exe)
					{
						ex = exe;
						Up(554, "Workbook part close error: " + CoreUtil.Ov(ex));
					}
					relNow = null;
				}
				// The sheet cache is reset so no part of this package is reused by the next one.
				sheetList = new RoC();
				if (null != sheNow)
				{
					try
					{
						((fDC)sheNow).R();
					}
					catch (Exception exe)
					{
						ex = exe;
						Up(554, "Worksheet part close error: " + CoreUtil.Ov(ex));
					}
					sheNow = null;
				}
				if (null != sharedStrPrt)
				{
					try
					{
						sharedStrPrt.R();
					}
					catch (Exception exe)
					{
						ex = exe;
						Up(554, "ShareString part close error: " + CoreUtil.Ov(ex));
					}
					sharedStrPrt = null;
				}
				if (null != stlPrt)
				{
					try
					{
						stlPrt.R();
					}
					catch (Exception exe)
					{
						ex = exe;
						Up(554, "Style part close error: " + CoreUtil.Ov(ex));
					}
				}
				//Close the entry manager
				try
				{
					entryMgr.e();
				}
				catch (Exception exe)
				{
					ex = exe;
					Up(554, "EntryManager close error: " + CoreUtil.Ov(ex));
				}
				entryMgr = null;
				if (null != InputStrm)
				{
					try
					{
						InputStrm.di();
					}
					catch (Exception exi)
					{
						ex = exi;
						Up(554, "InputStream close error: " + CoreUtil.Ov(ex));
					}
				}
				InputStrm = null;
			}
		}

		public bool R()
		{
			// CheckOpened tests the current sheet, not the package, so each accessor throws 551
			// until N has selected a sheet, even when a file is open.
			CheckOpened();
			bool rtnBol = sheNow.O();
			return rtnBol;
		}

		public int G()
		{
			CheckOpened();
			int rtnInt = sheNow.X();
			return rtnInt;
		}

		public int l()
		{
			CheckOpened();
			int rtnInt = sheNow.l();
			return rtnInt;
		}

		public String F()
		{
			CheckOpened();
			// Reads that depend on formatting get the style part, while the reads at C and D get
			// the shared-string part to resolve string indexes.
			String rtnStr = sheNow.D(stlPrt);
			return rtnStr;
		}

		public String e(int colIdx)
		{
			CheckOpened();
			String rtnStr = sheNow.F(colIdx, stlPrt);
			return rtnStr;
		}

		public String C()
		{
			CheckOpened();
			String rtnStr = sheNow.Y(sharedStrPrt);
			return rtnStr;
		}

		public String D()
		{
			CheckOpened();
			String rtnStr = sheNow.j(sharedStrPrt);
			return rtnStr;
		}

		public void Up(int errNo, String errMsg)
		{
			if (null != this.errHandler)
			{
				this.errHandler.Up(errNo, errMsg);
			}
		}

		/// <summary>
		/// Use1904 and Dimension return a value only when cfgNod.h() is true and the needed part is
		/// loaded. NamedRange and RTFCodePage act only when it is false. Any other name throws 517,
		/// and every path that returns no value returns an empty string.
		/// </summary>
		public String l(String cfgNam)
		{
			fkS cfgNod = new fkS(cfgNam);
			//1. Whether is 1904 system
			if (cfgNod.Y("Use1904"))
			{
				if (cfgNod.h())
				{
					//1.1 Get the value
					if (null != wbkNow)
					{
						return wbkNow.b() ? "true" : "false";
					}
				}
			}
			//2. Dimension of current sheet
			else if (cfgNod.Y("Dimension"))
			{
				if (cfgNod.h())
				{
					//2.1 Get the value
					if (null != sheNow)
					{
						return sheNow.u();
					}
				}
			}
				//3. Named range of the workbook
			else if (cfgNod.Y("NamedRange"))
			{
				if (!cfgNod.h())
				{
					return wbkNow.v(cfgNod.X());
				}
			}
			else if (cfgNod.Y("RTFCodePage"))
			{
				if (!cfgNod.h())
				{
					// dftCde is read only in Open, where it goes to the shared-string part, so
					// this setting takes effect for the next package opened, not the current one.
					dftCde = cfgNod.F();
				}
			}
			else
			{
				throw new fkZ(517, "Invalid Config: " + cfgNam);
			}
			return "";
		}

		#endregion

		#region Helper Methods

		private void CheckOpened()
		{
			if (null == sheNow)
			{
				throw new fkZ(551, "Please open a file first");
			}
		}

		/// <summary>
		/// Needs an open package. The loaded sheet becomes current and is added to the cache that N
		/// searches.
		/// </summary>
		private void LoadSheet(String tgtShe)
		{
			if (null == entryMgr)
			{
				throw new fkZ(551, "Please specify a file first");
			}
			sheNow = entryMgr.e(tgtShe, wbkNow, relNow);
			try
			{
				sheNow.b();
			}
			catch (fkZ ex)
			{
				throw new fkZ(551, "Error loading worksheet part: " + CoreUtil.Ov(ex));
			}
			sheetList.Add(sheNow);
		}

		private void Open()
		{
			// Only one package can be open at a time. A second open throws 555 until A has cleared
			// entryMgr.
			if (null != entryMgr)
			{
				throw new fkZ(555, "The component is busy, please close it first.");
			}
			if (CoreUtil.ry(filNam) && null == InputStrm)
			{
				throw new fkZ(552, "Please specify a file name");
			}
			entryMgr = new fkn(outerObj);
			try
			{
				// A non-empty path takes precedence over the stream, and the check above
				// guarantees one of them is present.
				if (!CoreUtil.ry(filNam))
				{
					//File path
					entryMgr.e(filNam);
				}
				else if (null != InputStrm)
				{
					entryMgr.I(InputStrm);
				}
			}
			catch (fkZ ex)
			{
				// Each load failure is wrapped as 551, with a message naming the step that failed.
				throw new fkZ(551, "Error loading file: " + CoreUtil.Ov(ex));
			}
			//1. Load the workbook part
			wbkNow = entryMgr.I();
			try
			{
				((fDC)wbkNow).b();
			}
			catch (fkZ ex)
			{
				throw new fkZ(551, "Error loading workbook part: " + CoreUtil.Ov(ex));
			}
			//2. Load the relationship part
			relNow = entryMgr.v();
			try
			{
				relNow.b();
			}
			catch (fkZ ex)
			{
				throw new fkZ(551, "Error loading relationship part: " + CoreUtil.Ov(ex));
			}
			//3. Load the shareString part
			sharedStrPrt = entryMgr.N();
			try
			{
				sharedStrPrt.l(dftCde);
				sharedStrPrt.b();
			}
			catch (fkZ ex)
			{
				throw new fkZ(551, "Error loading shareString part: " + CoreUtil.Ov(ex));
			}
			//4. Load the style part
			stlPrt = entryMgr.k();
			try
			{
				stlPrt.b();
			}
			catch (fkZ ex)
			{
				throw new fkZ(551, "Error loading style part:" + CoreUtil.Ov(ex));
			}
		}

		#endregion
	}
}
