//custom using

namespace rxo200P
{
	/// <summary>
	/// Workbook handle. It creates its WqT lazily on first use, tracks open and dirty state, and
	/// caches WgP sheets by the key LF.oQ gives until it is closed.
	/// </summary>
	class Wgq
	{
		iii<string, WgP> sheets = new iii<string, WgP>();
		WqT io;

		WqR options;
		bool opened;
		bool dirty;
		bool create;

		public Wgq(WqR workbookOptions, bool createExcel)
		{
			options = workbookOptions;
			dirty = false;
			create = createExcel;
		}

		public void W()
		{
			EnsureInit();

			if (opened) return;	//calling code should be able to call open any number of times.
			opened = true;

			io.vf();
		}

		public void X()
		{
			EnsureInit();

			if (!opened) return;	//calling code should be able to call close at any time, regardless of connection state

			if (dirty) {
				// A workbook marked dirty through h(true) is written through io.OO(true) before it
				// closes.
				this.B(true);
			}

			opened = false;
			// Cached sheets are dropped, so after a reopen m builds new WgP objects.
			sheets.Clear();

			io.vH();
		}

		public void B(bool flag)
		{
			if (io != null) {
				io.OO(flag);
			}
		}

		public WqR B()
		{
			WqR result = options;
			return result;
		}

		public bool d()
		{
			bool result = create;
			return result;
		}

		public bool U()
		{
			bool result = opened;
			return result;
		}

		public void h(bool flag)
		{
			dirty = flag;
		}

		public WgP m(string name)
		{
			EnsureInit();
			
			WgP result;

			string key = LF.oQ(name);
			WgM[] sheetList = V();
			if (sheetList != null) {
				int sheetCtr = -1;
				// Scans the whole list and keeps the last match. The name is only validated when
				// V() returns a list.
				for (int h = 0; h < sheetList.Length; h++) {
					if (LF.CY(name, sheetList[h].r)) {
						sheetCtr = h;
					}
				}
				if (sheetCtr == -1) {
					throw WqA.X("ExcelException", "Sheet is invalid: {0}", name);
				}
			}

			if (sheets.ContainsKey(key)) {
				result = sheets.F(key);
			}else {
				// With explicitName false, the WgP selects its sheet on io itself during its own
				// init.
				result = new WgP(key, io, options, false);
				sheets.d(key, result);
			}
			return result;
		}

		public WgP J(string name)
		{
			EnsureInit();

			string key = LF.oQ(name);
			// Adds the sheet through io.Ov and replaces any cached WgP under the same key.
			io.Ov(name);
			WgP sheet = new WgP(key, io, options, true);
			sheets.d(key, sheet);
			WgP result = sheet;
			return result;
		}

		public void k(string name)
		{
			EnsureInit();

			io.Ou(name);
		}

		public string t(string name)
		{
			EnsureInit();

			string result = io.OT(name);
			return result;
		}

		public WgM[] V()
		{
			EnsureInit();
			
			WgM[] result = io.vw();
			return result;
		}

		public iii<string, string> n()
		{
			EnsureInit();

			iii<string, string> result = io.vy();
			return result;
		}

		public void I()
		{
			if (io != null) {
				io.vE();
			}
		}

		void EnsureInit()
		{
			if (io == null) {
				if (this.create) {
					// create picks WqX with HVB, otherwise Wqq with HVj. The choice is fixed once
					// io exists.
					io = new WqX(new HVB(), options);
				}else{
					io = new Wqq(new HVj(), options);
				}
			}
		}
	}
}
