/*
 * Holds the loaded worksheets and drives formula parsing, dependency tracking and recalculation
 * for them. Each Sz keeps its Di cells in a map keyed by packed row and column, and each Di holds
 * pending text, a parsed WWu object and a computed value. Edits mark dependent cells and add them
 * to pendingCells; j(bool) later parses what is pending through z, evaluates each queued cell
 * through Di.U and reports invalid formulas. Row and column insertions and deletions first collect
 * the affected cells, detach them, and rebuild their parsed objects and the defined names, and
 * only then rekey the sheet's cells. The dvp flag is saved, changed and restored around every text
 * rendering, so its value is left as found.
 */
using System;
using System.Collections.Generic;

namespace rxo220u {
	/// <summary>
	/// Container of currently loaded worksheets...
	/// </summary>
	internal class WSl {
		/// <summary>
		/// Single parser bound to this engine; Di.p and w both route text through it, and d() calls
		/// its C() on release.
		/// </summary>
		private WVZ parser;
		/// <summary>
		/// Set by q; j(bool) reads it only when a pending cell's content comes back as WJR.g.
		/// </summary>
		private WJf lastError;
		/// <summary>
		/// Recorded by the four row and column change methods before references are updated, and
		/// exposed through m().
		/// </summary>
		private RowColumnChange lastChange;
		public WQk X;
		public WXY dvl;
		public Wcd dvm;
		/// <summary>
		/// Cells queued for evaluation, each added with k set to 1; emptied after a complete
		/// recalculation or when references are rebuilt.
		/// </summary>
		private cup pendingCells;
		/// <summary>
		/// Cells whose parsed object is a WAS with x() true; a non-full recalculation queues only
		/// these on top of whatever is already pending.
		/// </summary>
		private cup volatileCells;
		/// <summary>
		/// Scratch list filled during a structural change and drained by UpdateReferences.
		/// </summary>
		private cup affectedCells;
		/// <summary>
		/// Sz instances, searched linearly by their G index; a sheet is created on the first write
		/// to it.
		/// </summary>
		private cup sheets;
		/// <summary>
		/// Keys are upper case, either NAME or ALIAS!NAME; see n(string, int) and Y.
		/// </summary>
		private WQZ<string, WWu> definedNames;
		/// <summary>
		/// Keys are generated as chartkey followed by the current count and are looked up without
		/// upper-casing.
		/// </summary>
		private WQZ<string, WWu> chartNames;
		public bool dvo = false;
		public bool dvp = false;
		public bool v = false;
		public bool U = false;
		public bool dvq = false;
		public bool dvr = false;
		public bool J = false;
		public bool dvs = false;
		public bool p = false;
		/// <summary>
		/// Holds 3 while j(bool) runs and goes back to 0 in its finally block.
		/// </summary>
		public int dvt = 0;
		public string dvu = ",";
		/// <summary>
		/// constructor of the worksheet engine
		/// </summary>
		/// <param name="options">Specifies the SpreadSheet options</param>
		public WSl (Wcd options) {
			// All lists and maps are created up front; d() later empties them in place rather than
			// replacing them, except chartNames, which it recreates if null.
			dvm = options;
			X = new WQk();
			dvl = new WXY();
			parser = new WVZ(this);
			pendingCells = new cup();
			volatileCells = new cup();
			affectedCells = new cup();
			sheets = new cup();
			definedNames = new WQZ<string, WWu>();
			chartNames = new WQZ<string, WWu>();
		}
		/// <summary>
		/// Calculates the pending cells of the loaded worksheets...
		/// </summary>
		/// <param name="recalculateAll">Defines whether all formula cells are calculated</param>
		public void j(bool recalculateAll)
		{
			// The finally block resets dvt and the dvs stop flag even when an exception escapes.
			dvt = 3;
			try
			{
				if (recalculateAll)
				{
					// Clearing dvq means that, if parsing is still due because U is false, z walks
					// every cell instead of just emptying the pending list.
					dvq = false;
				}
				if (!U)
				{
					// Parses pending text only when U says the last parse is out of date; z sets U
					// once it completes without being stopped.
					z(dvr);
				}
				if (recalculateAll)
				{
					// A full recalculation queues every cell that has a parsed object, setting k
					// to 1 so Di.U will evaluate it; cells already queued keep their state.
					for (int i = 0; i < sheets.O(); i++)
					{
						Sz worksheet = (Sz)sheets.C(i);
						if (worksheet != null)
						{
							foreach (Di cell in worksheet.H.h())
							{
								// Setting dvs from outside stops the scan after the current cell;
								// the finally block clears it again.
								if (dvs)
								{
									break;
								}
								if (cell.V())
								{
									if (!pendingCells.Contains(cell))
									{
										cell.k = 1;
										pendingCells.Add(cell);
									}
								}
							}
						}
					}
				}
				else
				{
					// Otherwise only volatile cells are added, on top of the cells already queued
					// by edits.
					for (int i = 0; i < volatileCells.O(); i++)
					{
						if (dvs)
						{
							break;
						}
						Di cell = (Di)volatileCells.C(i);
						if (!pendingCells.Contains(cell))
						{
							cell.k = 1;
							pendingCells.K(cell);
						}
					} /* for */
				}
				/* check if there are any invalid formulas */
				for (int i = 0; i < pendingCells.O(); i++)
				{
					if (dvs)
					{
						break;
					}
					// The loop bound is read on every pass, so dependents that ApplyValue appends
					// while a cell is evaluated are evaluated in this same loop. Example: one
					// queued cell whose value changes from 1 to 2 appends its two dependents, the
					// list grows from 1 to 3 entries, and i reaches both.
					Di cell = (Di)pendingCells.C(i);
					// Unparsed dependent
					if (cell.k == 0)
					{
						// A k of 0 means no evaluation is due, for example because the cell was
						// already evaluated as a dependency of an earlier entry.
						continue;
					}
					// Invalid formula
					Object cellContent = cell.U();
					// Calling U() evaluates the cell when k is 1. A WJR.g result with a recorded
					// lastError either aborts with WWf 508 or, when v is set, is logged through
					// X.Y().ss while the loop goes on.
					if (cellContent == (object)WJR.g && lastError != null && v == false)
					{
						throw new WWf(508, lastError.O());
					}
					else if (cellContent == (object)WJR.g && lastError != null && v)
					{
						X.Y().ss(lastError.K(), lastError.O());
					}
				} /*for*/
				if (!dvs)
				{
					// The queue is emptied and dvq set only when the pass was not stopped, so a
					// stopped pass leaves its cells queued for the next call.
					pendingCells.Clear();
					dvq = true;
				}
			}
			finally
			{
				dvs = false;
				dvt = 0;
			}
		}
		/// <summary>
		/// Sets the error object for the next load session.
		/// </summary>
		/// <param name="error">The last encountered error</param>
		public void q (WJf error) {
			// Kept until replaced; j(bool) reads it but never clears it.
			lastError = error;
		}
		/// <summary>
		/// Releases worksheet resources
		/// </summary>
		public void d() {
			// Empties every list and map in place so the engine can be reused, recreating
			// chartNames if it is null. Flags such as U and dvq are left as they are.
			dvl.l();
			parser.C();
			pendingCells.Clear();
			volatileCells.Clear();
			affectedCells.Clear();
			sheets.Clear();
			definedNames.G();
			if (chartNames == null)
			{
				chartNames = new WQZ<string, WWu>();
			}
			else
			{
				chartNames.G();
			}
		}
		public void R(WcA command) {
			parser.j(command);
		}
		public WQk h() {
			return X;
		}
		public RowColumnChange m() {
			return lastChange;
		}
		/// <summary>
		/// Gets a defined name
		/// </summary>
		/// <param name="name">Specifies the defined name</param>
		/// <param name="sheetIndex">Specifies the index of the worksheet whose alias is tried</param>
		public WWu n(string name, int sheetIndex) {
			// Null or empty names return null. Otherwise the upper-cased name is tried first, then
			// the sheet alias form: for the name Total on a sheet whose dvm.tr alias is Sales, the
			// keys tried are TOTAL and then SALES!TOTAL.
			if (name == null || name.Equals(""))
			{
				return null;
			}
			else
			{
				string key = name.ToUpper();
				if (definedNames.A(key))
				{
					return definedNames.S(key);
				}
				string alias = dvm.tr(sheetIndex);
				if (!pO.YF(alias)) // is a sheet alias defined?
				{
					key = (alias + "!" + name).ToUpper();
					if (definedNames.A(key))
					{
						return definedNames.S(key);
					}
				}
				return null;
			}
		}
		/// <summary>
		/// Gets or creates a cell that is stored in a worksheet
		/// </summary>
		/// <param name="sheetIndex">Specifies the worksheet object</param>
		/// <param name="rowIndex">Specifies the zero-based row index of the cell</param>
		/// <param name="colIndex">Specifies the zero-based column index of the cell</param>
		/// <param name="createIfNeeded">Defines whether to create a new cell if it doesn't exist</param>
		public Di G(int sheetIndex, int rowIndex, int colIndex, bool createIfNeeded) {
			// Sheets are matched by their G index, not by list position. When no sheet matches and
			// createIfNeeded is set, a new Sz is appended and the cell is created in it; otherwise
			// null is returned.
			foreach (Sz sheet in sheets)
			{
				if (sheet.G == sheetIndex)
				{
					Di found = sheet.K(rowIndex, colIndex, createIfNeeded);
					return found;
				}
			}
			if (createIfNeeded)
			{
				Sz newSheet = new Sz(sheetIndex, this);
				sheets.Add(newSheet);
				Di created = newSheet.K(rowIndex, colIndex, createIfNeeded);
				return created;
			}
			return null;
		}
		/// <summary>
		/// Gets the value of a cell
		/// </summary>
		/// <param name="sheetIndex">Specifies the worksheet object</param>
		/// <param name="rowIndex">Specifies the zero-based row index of the cell</param>
		/// <param name="colIndex">Specifies the zero-based column index of the cell</param>
		public string E(int sheetIndex, int rowIndex, int colIndex)
		{
			// Reading never creates a cell, and an empty location gives null. Di.S parses any
			// pending text first, so this call can throw WWf when v is false.
			Di cell = G(sheetIndex, rowIndex, colIndex, false);
			if (cell != null)
			{
				return cell.S();
			}
			return null;
		}
		/// <summary>
		/// Gets the formula of a cell
		/// </summary>
		/// <param name="sheetIndex">Specifies the worksheet object</param>
		/// <param name="rowIndex">Specifies the zero-based row index of the cell</param>
		/// <param name="colIndex">Specifies the zero-based column index of the cell</param>
		public string m(int sheetIndex, int rowIndex, int colIndex)
		{
			Di cell = G(sheetIndex, rowIndex, colIndex, false);
			// Pending text is not parsed here, so the result reflects the cell's current parsed
			// object.
			if (cell != null && cell.V())
			{
				return cell.f();
			}
			return null;
		}
		/// <summary>
		/// Gets the parsed object at the specified location
		/// </summary>
		/// <param name="sheetIndex">Specifies the worksheet object</param>
		/// <param name="rowIndex">Specifies the zero-based row index of the cell</param>
		/// <param name="colIndex">Specifies the zero-based column index of the cell</param>
		public WWu C(int sheetIndex, int rowIndex, int colIndex)
		{
			Di cell = G(sheetIndex, rowIndex, colIndex, false);
			if (cell != null)
			{
				// Di.j parses pending text before it returns the parsed object.
				return cell.j();
			}
			return null;
		}
		/// <summary>
		/// Gets a decription about all defined names
		/// </summary>
		/// <param name="items">Specifies the collection to store the item names</param>
		/// <param name="descriptions">Specifies the collection to store the item descriptions</param>
		/// <param name="values">Specifies the collection to store the item values</param>
		/// <param name="includeRanges">Defines whether data range objects are returned</param>
		/// <param name="tablesOnly">Defines whether only tables and charts are returned</param>
		public void l(cup items, cup descriptions, cup values, bool includeRanges, bool tablesOnly)
		{
			// dvp is forced to false while the names are rendered and is restored at the end, so
			// Ha produces text in that mode.
			bool oldUseDefShtAlias = dvp;
			dvp = false;
			foreach (string key in definedNames.i())
			{
				WWu obj = definedNames.S(key);
				if (obj is WAA)
				{
					WAA saParsed = (WAA)obj;
					// this is defined name object?
					if (saParsed != WWu.o && saParsed.f() != WWu.o && !(saParsed.f() is WAJ))
					{
						// only tables and chart objects are requested?
						if (tablesOnly && !(saParsed.f() is WAB || saParsed.f() is WAp))
						{
							continue;
						}
						// Both texts are rendered at row 0, column 0 of sheet 0.
						string item = saParsed.Ha(0, 0, 0);
						string desc = saParsed.f().Ha(0, 0, 0);
						// is this a valid object?
						if (!pO.YF(item) && !pO.YF(desc) && !desc.Contains(WJR.e.O()))
						{
							items.K(item);
							descriptions.K(desc);
							values.K(saParsed.K());
						}
					}
					else if ( // this is a data range object
						includeRanges
					)
					{
						// Range entries contribute their j() and O() texts instead of rendered Ha
						// text.
						items.Add(((WAA)obj).j());
						descriptions.Add(((WAA)obj).O());
						values.K(((WAA)obj).K());
					}
				}
			}
			dvp = oldUseDefShtAlias;
		}
		/// <summary>
		/// Gets total number of registered defined names
		/// </summary>
		public int f()
		{
			return definedNames.A();
		}
		/// <summary>
		/// Gets the textual content of a defined table name
		/// </summary>
		/// <param name="item">Specifies the name of the object to get</param>
		public string T(string item)
		{
			// Null or empty input gives an empty string, as does an unknown name or an entry that
			// is not a usable WAA. Only the plain upper-cased key is tried, not the sheet alias
			// form that n(string, int) uses.
			if (item == null || item.Equals(""))
			{
				return "";
			}
			// defined item name is stored in upper case
			item = item.ToUpper();
			var oldUseDefShtAlias = dvp;
			dvp = false;
			string rVal = "";
			// is this name registered?
			if (definedNames.A(item))
			{
				var obj = definedNames.S(item);
				if (obj is WAA)
				{
					var saParsed = (WAA)obj;
					if (saParsed != WWu.o && saParsed.f() != WWu.o)
					{
						rVal = saParsed.f().Ha(0, 0, 0);
					}
				}
			}
			dvp = oldUseDefShtAlias;
			return rVal;
		}
		/// <summary>
		/// Gets the textual content of a chart definition
		/// </summary>
		/// <param name="item">Specifies the name of the object to get</param>
		public string G(string item)
		{
			// Chart keys are made in lower case by n(string), so the item is matched as given
			// rather than upper-cased.
			if (item == null || item.Equals(""))
			{
				return "";
			}
			var oldUseDefShtAlias = dvp;
			dvp = false;
			string rVal = "";
			// is this name registered?
			if (chartNames.A(item))
			{
				var obj = chartNames.S(item);
				if (obj is WAA)
				{
					var saParsed = (WAA)obj;
					if (saParsed != WWu.o && saParsed.f() != WWu.o)
					{
						rVal = saParsed.f().Ha(0, 0, 0);
					}
				}
			}
			dvp = oldUseDefShtAlias;
			return rVal;
		}
		/// <summary>
		/// Sets the value of the specified cell
		/// </summary>
		/// <param name="sheetIndex">Specifies the worksheet object</param>
		/// <param name="rowIndex">Specifies the zero-based row index of the cell</param>
		/// <param name="colIndex">Specifies the zero-based column index of the cell</param>
		/// <param name="value">Specifies the new value of the cell</param>
		public void S(int sheetIndex, int rowIndex, int colIndex, string value)
		{
			// The cell is created if it is missing. The new text is only stored as pending; when J
			// is set, j(false) runs at once, and because Di.G cleared U, that call parses and then
			// evaluates it.
			Di cell = G(sheetIndex, rowIndex, colIndex, true);
			cell.G(value);
			if (J)
			{
				j(false);
			}
		} /* method */
		/// <summary>
		/// Sets the formula of the specified cell
		/// </summary>
		/// <param name="sheetIndex">Specifies the worksheet object</param>
		/// <param name="rowIndex">Specifies the zero-based row index of the cell</param>
		/// <param name="colIndex">Specifies the zero-based column index of the cell</param>
		/// <param name="formula">Specifies the new formula of the cell</param>
		public void T(int sheetIndex, int rowIndex, int colIndex, string formula)
		{
			// Unlike S, the formula is also stored as formulaText, which makes Di.p parse it with
			// dvp false, and no recalculation starts even when J is set.
			Di cell = G(sheetIndex, rowIndex, colIndex, true);
			cell.C(formula);
		}
		/// <summary>
		/// Sets the parsed object of the specified cell
		/// </summary>
		/// <param name="sheetIndex">Specifies the worksheet object</param>
		/// <param name="rowIndex">Specifies the zero-based row index of the cell</param>
		/// <param name="colIndex">Specifies the zero-based column index of the cell</param>
		/// <param name="obj">Specifies the new value of the cell</param>
		public void f(int sheetIndex, int rowIndex, int colIndex, WWu obj)
		{
			// Installing the object through Di.T queues the cell for evaluation, but nothing is
			// calculated here.
			Di cell = G(sheetIndex, rowIndex, colIndex, true);
			cell.T(obj);
		}
		/// <summary>
		/// Sets the parsed object as the specified defined name 
		/// </summary>
		/// <param name="itemName">Specifies the name of the object to add</param>
		/// <param name="itemDesc">Specifies the description of the object</param>
		/// <param name="flag">Not used</param>
		/// <param name="sheetName">Specifies the worksheet name</param>
		public void Y(string itemName, string itemDesc, bool flag, string sheetName)
		{
			// Keys follow the same scheme that n(string, int) reads: the upper-cased name, or
			// ALIAS!NAME when sheetName maps through WSd.b and dvm.tv to an alias. The entry is
			// created with WWu.m as its object.
			string key = itemName.ToUpper();
			if (!pO.YF(sheetName))
			{
				string alias = dvm.tv(WSd.b(sheetName, 0));
				if (!pO.YF(alias)) // reconstruct the key
				{
					key = (alias + "!" + itemName).ToUpper();
				}
			}
			definedNames.i(key, new WAA(itemName, WWu.m, this, itemDesc, sheetName));
		}
		/// <summary>
		/// Sets up a new definition to reference a group of predefined cells
		/// </summary>
		/// <param name="address">Defines the cell group</param>
		public string n(string address)
		{
			// Keys are numbered by the current count: with two charts registered, the new key is
			// chartkey2. Parsing uses sheet 0 with dvp false.
			int count = chartNames.A();
			string key = "chartkey" + count;
			var oldUseCharts = dvp;
			dvp = false;
			try
			{
				WWu chtParsed = w(address, 0);
				dvp = oldUseCharts;
				if (chtParsed != WWu.o)
				{
					chtParsed.PW();
					chartNames.i(key, new WAA(key, chtParsed, this));
				}
				else
				{
					// The WJf thrown here is caught just below, so the caller never sees it; the
					// key is returned even though nothing was stored under it.
					throw new WJf(508, "Unable to parse the reference or formula defined in chart {" + address + "}.");
				}
			}
			catch (WJf ex)
			{
				// dvp is restored on this path too, because the exception may come from w before
				// the first restore.
				dvp = oldUseCharts;
				X.Y().ss(ex.K(), ex.O());
			}
			return key;
		} /* method */
		/// <summary>
		/// Removes the specified defind name
		/// </summary>
		/// <param name="itemName">Specifies the member to remove</param>
		public void i(string itemName)
		{
			// Only the plain upper-cased key is removed; a name stored under an ALIAS!NAME key by
			// Y stays in place.
			string key = itemName.ToUpper();
			if (definedNames.A(key))
			{
				definedNames.f(key);
			}
		} /* method */
		/// <summary>
		/// Adds new SpreadSheet option
		/// </summary>
		/// <param name="option">Specifies the option to set</param>
		public void b(WcQ option)
		{
			X.T(option);
		} /* method */
		/// <summary>
		/// Removes the cell at the given location and marks its dependents for calculation
		/// </summary>
		/// <param name="sheetIndex">Specifies the worksheet index</param>
		/// <param name="rowIndex">Specifies the zero-based row index of the cell</param>
		/// <param name="colIndex">Specifies the zero-based column index of the cell</param>
		/// <param name="value">Not used</param>
		public void K(int sheetIndex, int rowIndex, int colIndex, object value) {
			// Cells that depend on this one are queued with k set to 1 before it goes, both from
			// its own dwa list and from dvl.n for the location. The cell is then removed from its
			// sheet and from the pending and volatile lists, and passed to dvl.h. dvl.n is
			// consulted even when the sheet or the cell does not exist.
			Sz worksheet = FindSheet(sheetIndex);
			if (worksheet != null) {
				Di cell = worksheet.K(rowIndex, colIndex, false);
				if (cell != null && cell.dwa != null)
				{
					for (int i = 0; i < cell.dwa.Count; i++)
					{
						Di parentCell = (Di)cell.dwa[i];
						parentCell.k = 1;
						if (!pendingCells.Contains(parentCell))
						{
							pendingCells.K(parentCell);
						}
					} /* for */
				}
				if (cell != null) {
					worksheet.b(rowIndex, colIndex);
					pendingCells.Remove(cell);
					volatileCells.Remove(cell);
					dvl.h(cell);
				} /* if */
			}
			JQl<Di> deps = dvl.n(sheetIndex, rowIndex, colIndex);
			if (deps != null) {
				for (int i = 0; i < deps.Count; i++) {
					Di cell = deps[i];
					cell.k = 1;
					if (!pendingCells.Contains(cell))
					{
						pendingCells.K(cell);
					} /* if */
				} /* for */
			} /* if */
			// When J is set, the queued dependents are evaluated immediately.
			if (J) {
				j(false);
			} /* if */
		} /* method */
		/// <summary>
		/// Modifies the formulas to reflect the specified change in loaded workhseet...
		/// </summary>
		/// <param name="sheetIndex">Specifies the sheet to modify</param>
		/// <param name="fromCol">Specifies the zero-based start column position of the change</param>
		/// <param name="count">Specifies the total columns affected</param>
		public void j (int sheetIndex, int fromCol, int count) {
			// A count of zero or less changes nothing.
			if (count <= 0)
			{
			} /* if */
			else {
				// Cells must be parsed before their references can be rewritten, so pending text
				// is parsed first whenever U is false.
				if (!U) {
					z(true);
				} /* if */
				// Dependents of cells from fromCol onwards, and formula cells from fromCol + count
				// onwards, are gathered into affectedCells before anything moves. Example:
				// deleting 3 columns at column 2 collects formula cells from column 5 onwards.
				CollectDependents(sheetIndex, -1, fromCol);
				CollectFormulaCells(sheetIndex, -1, fromCol + count);
				// Kind 1 is recorded before UpdateReferences, so it is already available through
				// m() while parsed objects are rebuilt; the other change methods use 2, 4 and 3.
				lastChange = new RowColumnChange(sheetIndex, 1, fromCol, count);
				// DetachCells runs dvl.h and Di.l on every cell from fromCol onwards before the
				// new objects are built.
				DetachCells(sheetIndex, -1, fromCol);
				UpdateReferences();
				Sz worksheet = FindSheet(sheetIndex);
				if (worksheet != null) {
					// The sheet is rekeyed last: with fromCol 2 and count 3, cells in columns 2 to
					// 4 are dropped and column 7 becomes column 4.
					worksheet.E(fromCol, count);
				} /* if */
				if (J) {
					j(false);
				} /* if */
			} /* if */
		} /* method */
		/// <summary>
		/// Modifies the formulas to reflect the specified change in loaded workhseet...
		/// </summary>
		/// <param name="sheetIndex">Specifies the sheet to modify</param>
		/// <param name="fromCol">Specifies the zero-based start column position of the change</param>
		/// <param name="count">Specifies the total columns affected</param>
		public void n (int sheetIndex, int fromCol, int count) {
			if (count <= 0)
			{
			} /* if */
			else {
				if (!U) {
					z(true);
				} /* if */
				// Unlike deletion, formula cells are collected from fromCol itself, because
				// nothing is removed and every cell from there on moves.
				CollectDependents(sheetIndex, -1, fromCol);
				CollectFormulaCells(sheetIndex, -1, fromCol);
				lastChange = new RowColumnChange(sheetIndex, 2, fromCol, count);
				DetachCells(sheetIndex, -1, fromCol);
				UpdateReferences();
				Sz worksheet = FindSheet(sheetIndex);
				if (worksheet != null) {
					// Every cell at or right of fromCol moves by count: with fromCol 2 and count
					// 3, column 2 becomes 5 and column 1 stays.
					worksheet.S(fromCol, count);
				} /* if */
				if (J) {
					j(false);
				} /* if */
			} /* if */
		} /* method */
		/// <summary>
		/// Modifies the formulas to reflect the specified change in loaded workhseet...
		/// </summary>
		/// <param name="sheetIndex">Specifies the sheet to modify</param>
		/// <param name="fromRow">Specifies the zero-based start row position of the change</param>
		/// <param name="count">Specifies the total rows affected</param>
		public void V (int sheetIndex, int fromRow, int count) {
			if (count <= 0)
			{
			} /* if */
			else {
				if (!U) {
					z(true);
				} /* if */
				CollectDependents(sheetIndex, fromRow, -1);
				// Mirrors the column deletion along rows. Passing -1 as the column makes the
				// clamped start column 0, so every column of the affected rows is included.
				CollectFormulaCells(sheetIndex, fromRow + count, -1);
				lastChange = new RowColumnChange(sheetIndex, 4, fromRow, count);
				DetachCells(sheetIndex, fromRow, -1);
				UpdateReferences();
				Sz worksheet = FindSheet(sheetIndex);
				if (worksheet != null) {
					// Rows fromRow to fromRow + count - 1 are dropped, and later rows move up by
					// count.
					worksheet.O(fromRow, count);
				} /* if */
				if (J) {
					j(false);
				} /* if */
			} /* if */
		} /* method */
		/// <summary>
		/// Modifies the formulas to reflect the specified change in loaded workhseet...
		/// </summary>
		/// <param name="sheetIndex">Specifies the sheet to modify</param>
		/// <param name="fromRow">Specifies the zero-based start row position of the change</param>
		/// <param name="count">Specifies the total rows affected</param>
		public void f(int sheetIndex, int fromRow, int count) {
			if (count <= 0)
			{
			} /* if */
			else {
				if (!U) {
					z(true);
				} /* if */
				CollectDependents(sheetIndex, fromRow, -1);
				// Mirrors the column insertion along rows; the change kind recorded is 3.
				CollectFormulaCells(sheetIndex, fromRow, -1);
				lastChange = new RowColumnChange(sheetIndex, 3, fromRow, count);
				DetachCells(sheetIndex, fromRow, -1);
				UpdateReferences();
				Sz worksheet = FindSheet(sheetIndex);
				if (worksheet != null) {
					// Every row at or below fromRow moves down by count.
					worksheet.R(fromRow, count);
				} /* if */
				if (J) {
					j(false);
				} /* if */
			} /* if */
		} /* method */
		/// <summary>
		/// Removes all cells in the specified worksheet
		/// </summary>
		/// <param name="sheetIndex">Specifies the worksheet index</param>
		public void d(int sheetIndex) {
			// Cells are removed from the pending and volatile lists before the sheet is dropped;
			// defined names and dvl entries are not touched here.
			Sz worksheet = FindSheet(sheetIndex);
			if (worksheet != null)
			{
				foreach (Di cell in worksheet.H.h())
				{
					pendingCells.Remove(cell);
					volatileCells.Remove(cell);
				}
				sheets.Remove(worksheet);
			} /* if */
		} /* method */
		/// <summary>
		/// Parses the pending formulas of all cells
		/// </summary>
		/// <param name="reparseAll">Defines whether the cells are parsed even when already calculated</param>
		public void z(bool reparseAll) {
			// When no full reparse is asked for and dvq shows the last recalculation completed,
			// the queue is simply emptied and nothing is parsed.
			if (!reparseAll && dvq) {
				pendingCells.Clear();
			}
			else {
				for (int i = 0; i < sheets.O(); i++) {
					Sz worksheet = (Sz)sheets.C(i);
					if (worksheet != null) {
						// Each sheet's cells are first copied into a separate list and then parsed
						// one by one with Di.p, which can throw WWf when v is false.
						cup cells = new cup ();
						foreach (Di cell in worksheet.H.h())
							cells.Add(cell);
						for (int j = 0; j < cells.O(); j++) {
							Di cell = (Di)cells.C(j);
							// A stop request through dvs ends only the current sheet's loop; each
							// later sheet breaks on its first cell.
							if (dvs)
							{
								break;
							}
							cell.p();
						} /* for */
					}
				} /* for */
				// After a reparse that follows a completed recalculation, the queue that Di.T
				// built while parsing is discarded.
				if (dvq) {
					pendingCells.Clear();
				}
				// U is set only when parsing ran to the end, so a stopped run parses again next
				// time.
				if (!dvs) {
					U = true;
				}
			}
		} /* method */
		/// <summary>
		/// Processes a name to determine whether it's a function or a valid reference...
		/// </summary>
		/// <param name="text">Specifies the text to process</param>
		/// <param name="defSheet">Specifies the index of the default worksheet</param>
		public WWu w(string text, int defSheet)
		{
			// The text is parsed as if it were written at row 0, column 0 of defSheet.
			return parser.A(defSheet, 0, 0, text);
		} /* method */
		/// <summary>
		/// Updates A1 references in parsed objects and clears any updated object...
		/// </summary>
		private void UpdateReferences() {
			// Pending cells are moved into affectedCells, so the cells collected before the change
			// and those already queued are rebuilt together.
			for (int j = 0; j < pendingCells.O(); j++) {
				Di cell = (Di)pendingCells.C(j);
				if (!affectedCells.Contains(cell))
				{
					affectedCells.K(cell);
				} /* if */
			} /* for */
			pendingCells.Clear();
			// Di.i clones each parsed object, calls HN on it at the cell's position and installs
			// the result through Di.T, which queues the cell again for evaluation.
			for (int j = 0; j < affectedCells.O(); j++) {
				((Di)affectedCells.C(j)).i();
			} /* for */
			affectedCells.Clear();
			// Defined names and chart definitions are rebuilt the same way at row 0, column 0 of
			// sheet 0; any exception leaves that entry's previous object in place.
			foreach (WAA entry in definedNames.h()) {
				try {
					WWu obj = entry.f();
					obj = (WWu)obj.Clone();
					obj = obj.HN(0, 0, 0);
					entry.i(obj);
				}
				catch (Exception)
				{
				}
			}
			foreach (WAA entry in chartNames.h()) {
				try {
					WWu obj = entry.f();
					obj = (WWu)obj.Clone();
					obj = obj.HN(0, 0, 0);
					entry.i(obj);
				}
				catch (Exception)
				{
				}
			}
		} /* method */
		/// <summary>
		/// Releases the parsed objects of all cells from the given location onwards...
		/// </summary>
		/// <param name="sheetIndex">Specifies the worksheet to update</param>
		/// <param name="fromRow">Specifies the start row index of the change</param>
		/// <param name="fromCol">Specifies the start column index of the change</param>
		private void DetachCells(int sheetIndex, int fromRow, int fromCol) {
			// -1 stands for no limit on that axis: once clamped to 0, every row or column passes
			// the test below.
			fromRow = fromRow < 0 ? 0 : fromRow;
			fromCol = fromCol < 0 ? 0 : fromCol;
			Sz tHolder = FindSheet(sheetIndex);
			if (tHolder != null)
			{
				foreach (Di cell in tHolder.H.h())
				{
					if (cell.y >= fromRow && cell.W >= fromCol)
					{
						dvl.h(cell);
						cell.l();
					} /* if */
				}
			} /* if */
		} /* method */
		/// <summary>
		/// Grabs all dependents and adds them to cell references prior to worksheet change...
		/// </summary>
		/// <param name="sheetIndex">Specifies the worksheet to update</param>
		/// <param name="fromRow">Specifies the start row index of the change</param>
		/// <param name="fromCol">Specifies the start column index of the change</param>
		private void CollectDependents(int sheetIndex, int fromRow, int fromCol) {
			// Each cell at or beyond the change point adds every entry of its dwa list to
			// affectedCells, skipping entries already there.
			fromRow = fromRow < 0 ? 0 : fromRow;
			fromCol = fromCol < 0 ? 0 : fromCol;
			Sz tHolder = FindSheet(sheetIndex);
			if (tHolder != null)
			{
				foreach (Di cell in tHolder.H.h())
				{
					if (cell.y >= fromRow && cell.W >= fromCol)
					{
						if (cell.dwa == null)
						{
							continue;
						}
						for (int i = 0; i < cell.dwa.O(); i++)
						{
							if (!affectedCells.Contains(cell.dwa.C(i)))
							{
								affectedCells.K(cell.dwa.C(i));
							}
						}
					}
				}
			} /* if */
			// Every cell yielded by dvl.m().K() is added as well, without any position filter.
			cuV hKeys = dvl.m().K();
			while (hKeys.Ft())
			{
				Di cell = (Di)hKeys.FB();
				if (!affectedCells.Contains(cell))
				{
					affectedCells.Add(cell);
				} /* if */
			} /* while */
		} /* method */
		/// <summary>
		/// Grabs formula cells at specified locations and add them to pending cells...
		/// </summary>
		/// <param name="sheetIndex">Specifies the worksheet to update</param>
		/// <param name="fromRow">Specifies the start row index of the change</param>
		/// <param name="fromCol">Specifies the start column index of the change</param>
		private void CollectFormulaCells (int sheetIndex, int fromRow, int fromCol) {
			// Each cell at or beyond the given point is passed to dvl.h, and those with a parsed
			// object are added to affectedCells.
			fromRow = fromRow < 0 ? 0 : fromRow;
			fromCol = fromCol < 0 ? 0 : fromCol;
			Sz tHolder = FindSheet(sheetIndex);
			if (tHolder != null)
			{
				foreach (Di cell in tHolder.H.h())
				{
					if (cell.y >= fromRow && cell.W >= fromCol)
					{
						dvl.h(cell);
						if (cell.V())
						{
							if (!affectedCells.Contains(cell))
							{
								affectedCells.K(cell);
							}
						}
					} /* if */
				}
			} /* if */
		} /* method */
		/// <summary>
		/// Gets a cell container that matches the given index
		/// </summary>
		/// <param name="sheetIndex">Specifies the worksheet index</param>
		private Sz FindSheet (int sheetIndex) {
			// Linear search by the sheet's G index; returns null when no sheet has it.
			for (int i = 0; i < sheets.O(); i++) {
				Sz worksheet = (Sz)sheets.C(i);
				if (worksheet.G == sheetIndex) {
					return worksheet;
				} /* if */
			} /* for */
			return null;
		} /* method */
		/// <summary>
		/// Represents a worksheet...
		/// </summary>
		public sealed class Sz {
			/// <summary>
			/// Cells keyed by p(row, col). The map is replaced rather than updated whenever cells
			/// move, because their keys change.
			/// </summary>
			public WQZ<long, WSl.Di> H;
			public WSl h;
			/// <summary>
			/// Index that the engine matches against its sheetIndex arguments.
			/// </summary>
			public int G = -1;
			public Sz(int sheetIndex, WSl owner) {
				G = sheetIndex;
				H = new WQZ<long, WSl.Di>();
				this.h = owner;
			} /* constructor */
			/// <summary>
			/// Gets an identifier that combines cell location into one unit
			/// </summary>
			/// <param name="rowIndex">Specifies the row index of the cell</param>
			/// <param name="colIndex">Specifies the col index of the cell</param>
			public long p(int rowIndex, int colIndex) {
				// The row goes in the upper 32 bits and the column in the lower 32: row 2, column
				// 5 gives 2 * 4294967296 + 5 = 8589934597.
				return ((long)rowIndex << 32) | (long)colIndex;
			} /* method */
			/// <summary>
			/// Removes a cell that exists at the given index
			/// </summary>
			/// <param name="rowIndex">Specifies the row index of the cell</param>
			/// <param name="colIndex">Specifies the col index of the cell</param>
			public bool b(int rowIndex, int colIndex) {
				// Returns true only when a cell was stored under that position.
				long key = p(rowIndex, colIndex);
				if (H.A(key))
				{
					H.f(key);
					return true;
				} /* if */
				return false;
			} /* function */
			/// <summary>
			/// Gets a cell that exist at the given index
			/// </summary>
			/// <param name="rowIndex">Specifies the row index of the cell</param>
			/// <param name="colIndex">Specifies the col index of the cell</param>
			/// <param name="createIfNeeded">Defines whether to create a new cell if it doesn't exist</param>
			public WSl.Di K(int rowIndex, int colIndex, bool createIfNeeded) {
				WSl.Di retVal = null;
				long key = p(rowIndex, colIndex);
				// An existing cell is returned whatever createIfNeeded says. Otherwise a new Di is
				// created with this sheet's index and owner and stored, or null is returned.
				if (H.A(key))
				{
					return H.S(key);
				} /* if */
				if (createIfNeeded)
				{
					retVal = new WSl.Di(G, rowIndex, colIndex, this.h);
					H.i(key, retVal);
				} /* if */
				return retVal;
			} /* method */
			/// <summary>
			/// Removes the given columns and shifts the following cells..
			/// </summary>
			/// <param name="fromCol">Specifies the first column</param>
			/// <param name="count">Specifies the number of columns</param>
			public void E(int fromCol, int count) {
				// Cells in columns fromCol to fromCol + count - 1 are taken out of the owner's
				// pending and volatile lists, passed to dvl.h and left out of the new map. Every
				// other cell is shifted through Di.Y, which moves it only if it lies right of the
				// range, and is stored under its new key.
				WQZ<long, Di> newCells = new WQZ<long, Di>();
				foreach (Di cell in H.h())
				{
					if (cell.W >= fromCol && cell.W < (fromCol + count))
					{
						this.h.pendingCells.Remove(cell);
						this.h.volatileCells.Remove(cell);
						this.h.dvl.h(cell);
					} /* if */
					else {
						cell.Y(fromCol, -count);
						long key = p(cell.y, cell.W);
						newCells.i(key, cell);
					} /* else */
				} /* foreach */
				H = newCells;
			} /* method */
			/// <summary>
			/// Shifts cells by the given unit..
			/// </summary>
			/// <param name="fromCol">Specifies the first column</param>
			/// <param name="count">Specifies the unit for cols</param>
			public void S(int fromCol, int count) {
				// Every cell goes through Di.Y, which moves only those at or right of fromCol, and
				// is then rekeyed.
				WQZ<long, Di> newCells = new WQZ<long, Di>();
				foreach (Di cell in H.h())
				{
					cell.Y(fromCol, count);
					long key = p(cell.y, cell.W);
					newCells.i(key, cell);
				} /* foreach */
				H = newCells;
			} /* method */
			/// <summary>
			/// Removes the given rows and shifts the following cells..
			/// </summary>
			/// <param name="fromRow">Specifies the first row</param>
			/// <param name="count">Specifies the number of rows</param>
			public void O(int fromRow, int count) {
				// Same as E, but along rows and using Di.f.
				WQZ<long, Di> newCells = new WQZ<long, Di>();
				foreach (Di cell in H.h())
				{
					if (cell.y >= fromRow && cell.y < (fromRow + count))
					{
						this.h.pendingCells.Remove(cell);
						this.h.volatileCells.Remove(cell);
						this.h.dvl.h(cell);
					} /* if */
					else {
						cell.f(fromRow, -count);
						long key = p(cell.y, cell.W);
						newCells.i(key, cell);
					} /* else */
				} /* foreach */
				H = newCells;
			} /* method */
			/// <summary>
			/// Shifts cells by the given unit..
			/// </summary>
			/// <param name="fromRow">Specifies the first row</param>
			/// <param name="count">Specifies the unit for rows</param>
			public void R(int fromRow, int count) {
				// Row counterpart of S.
				WQZ<long, Di> newCells = new WQZ<long, Di>();
				foreach (Di cell in H.h())
				{
					cell.f(fromRow, count);
					long key = p(cell.y, cell.W);
					newCells.i(key, cell);
				} /* foreach */
				H = newCells;
			} /* method */
		} /* Sz end subclass */
		/// <summary>
		/// A single cell: its position (h is the sheet, y the row, W the column), pending and
		/// rendered formula text, parsed object g and last computed value. k tracks evaluation: 1
		/// means queued, 2 means evaluation has started, and 0 means none is due. Cells in dwa are
		/// queued whenever this cell's value changes.
		/// </summary>
		public sealed class Di
		{
			public WWu g;
			private string formulaText;
			private string altFormulaText;
			private string pendingText;
			private object value;
			private WSl owner;
			public byte k;
			public cup dwa;
			public int h = -1;
			public int W = -1;
			public int y = -1;
			public Di(int sheetIndex, int rowIndex, int colIndex, WSl owner) {
				this.h = sheetIndex; y = rowIndex; W = colIndex; this.owner = owner;
			} /* container init */
			/// <summary>
			/// Shifts cells by the given unit..
			/// </summary>
			/// <param name="fromCol">Specifies the first column that moves</param>
			/// <param name="count">Specifies the unit for cols</param>
			public void Y(int fromCol, int count) {
				// Only columns at or right of fromCol move, and a negative count moves them left.
				if (W >= fromCol)
				{
					W += count;
				}
			} /* method */
			/// <summary>
			/// Shifts cells by the given unit..
			/// </summary>
			/// <param name="fromRow">Specifies the first row that moves</param>
			/// <param name="count">Specifies the unit for rows</param>
			public void f(int fromRow, int count) {
				if (y >= fromRow)
				{
					y += count;
				}
			} /* method */
			/// <summary>
			/// Clears the internal cell cache..
			/// </summary>
			public void m (object newValue) {
				// Drops the parsed object and both cached texts, then stores newValue, which
				// queues dependents if it differs; pendingText is left as it is.
				g = null;
				formulaText = null;
				altFormulaText = null;
				ApplyValue(newValue);
			} /* method */
			/// <summary>
			/// Stores a changed value and marks dependent cells for calculation..
			/// </summary>
			private void ApplyValue (object newValue) {
				// The test passes only when the values differ: null to null does nothing, null to
				// 5 and 5 to null pass, and 5 to an equal 5 does not, since Equals is used. On a
				// change, cells in dwa and those returned by dvl.n for this location get k set to
				// 1 and are queued once each.
				if ((newValue != null || newValue != value) && (newValue == null || !newValue.Equals(value))) {
					value = newValue;
					if (dwa != null)
					{
						for (int i = 0; i < dwa.Count; i++)
						{
							Di sa = (Di)dwa[i];
							sa.k = 1;
							if (!owner.pendingCells.Contains(sa))
							{
								owner.pendingCells.K(sa);
							}
						}
					}
					JQl<Di> tHolder = owner.dvl.n(h, y, W);
					if (tHolder != null)
					{
						for (int i = 0; i < tHolder.Count; i++)
						{
							Di tHolderItem = tHolder[i];
							tHolderItem.k = 1;
							if (!owner.pendingCells.Contains(tHolderItem))
							{
								owner.pendingCells.K(tHolderItem);
							}
						} /* for */
					} /* if */
				}
			} /* method */
			/// <summary>
			/// Gets the value of the cell...
			/// </summary>
			public string K() {
				// WJR.g and WJR.s render as empty text, and other WJR values use their O() text. A
				// WJI with U() above 1 renders as the text of WJR.F, otherwise as its first
				// element or empty text; everything else goes through WJO.m.
				if (value is WJR)
				{
					if (value == (object)WJR.g || value == (object)WJR.s)
					{
						return "";
					}
					else
					{
						return ((WJR)value).O();
					}
				}
				else if (value is WJI)
				{
					WJI vec = (WJI)value;
					if (vec.U() > 1)
						return WJR.F.O();
					object[] stringValues = vec.S(false);
					if (stringValues.Length <= 0)
						return "";
					else
						return stringValues[0] == null ? "" : stringValues[0].ToString();
				}
				return WJO.m(value);
			} /* method */
			/// <summary>
			/// Gets the cell content...
			/// </summary>
			public object U() {
				// Evaluation happens only when a usable parsed object exists and k is not 0;
				// otherwise the stored value is returned unchanged.
				if (g != null && k != 0 && g != WWu.o) {
					switch (k)
					{
						// A cell still marked 2 has started evaluation without finishing, so WJR.s
						// is stored in place of evaluating it again.
						case 2: {
								ApplyValue(WJR.s);
								break;
							}
						case 1: {
								// k is set to 2 before evaluating, so a call that reaches this
								// cell again during g.S lands in the case above.
								k = 2;
								object newValue = g.S(y, W, this.h);
								// WWu.E is handed back without being stored, and k returns to 1 so
								// the cell stays due.
								if (newValue != (object)WWu.E)
								{
									ApplyValue(newValue);
									if (newValue is WJR)
									{
										// The value's kind is reported to dvm.WB as 3 for WJR, 2
										// for bool, 4 for string and 1 for anything else, followed
										// by its text from K().
										owner.dvm.WB(this.h, y, W, 3);
									}
									else if (newValue is bool)
									{
										owner.dvm.WB(this.h, y, W, 2);
									}
									else if (newValue is string)
									{
										owner.dvm.WB(this.h, y, W, 4);
									}
									else
									{
										owner.dvm.WB(this.h, y, W, 1);
									}
									owner.dvm.Wc(this.h, y, W, K());
									k = 0;
								}
								else {
									k = 1;
									return newValue;
								}
								break;
							}
						default: {
								break;
							}
					} /* switch */
				} /* if */
				return value;
			} /* method */
			/// <summary>
			/// Checks whether the cell holds valid parsed-object
			/// </summary>
			public bool V() {
				return g != null;
			} /* method */
			/// <summary>
			/// Gets the current formula..
			/// </summary>
			public string f() {
				// Rendered once with dvp false and cached until the parsed object or the text
				// changes; dvp is restored afterwards.
				if (formulaText == null && g != null && g != WWu.o)
				{
					bool isPrvTimeFound = owner.dvp;
					owner.dvp = false;
					formulaText = g.Ha(y, W, this.h);
					owner.dvp = isPrvTimeFound;
				} /* if */
				return formulaText;
			} /* method */
			/// <summary>
			/// Gets the current formula..
			/// </summary>
			public string G() {
				// Same as f, but rendered with dvp true into a separate cache; unlike f, it also
				// renders when g is WWu.o.
				if (altFormulaText == null && g != null)
				{
					bool isPrvTimeFound = owner.dvp;
					owner.dvp = true;
					altFormulaText = g.Ha(y, W, this.h);
					owner.dvp = isPrvTimeFound;
				} /* if */
				return altFormulaText;
			} /* method */
			/// <summary>
			/// Gets the value of the cell...
			/// </summary>
			public string S() {
				// Pending text is parsed first, so the returned text reflects the newest input;
				// dvp picks which rendering is returned.
				p();
				if (owner.dvp)
				{
					return G();
				}
				else
				{
					return f();
				}
			} /* method */
			/// <summary>
			/// Sets the text of the cell...
			/// </summary>
			public void G(string text) {
				// Any stored value is cleared first, which queues dependents. Text matching the
				// pending text or either cached rendering is ignored, as is null on a cell without
				// a parsed object.
				if (value != null) {
					ApplyValue((object)null);
				} /* if */
				if (text == null && g == null || (text != null && (text.Equals(formulaText) || text.Equals(altFormulaText) || text.Equals(pendingText)))) {
					return;
				} /* if */
				// The text is only kept as pending; clearing U and dvq makes the next j(bool)
				// reparse every cell.
				pendingText = text;
				owner.U = false;
				owner.dvq = false;
			} /* method */
			/// <summary>
			/// Sets the formula of the cell...
			/// </summary>
			public void C(string formula) {
				// formulaText is filled as well, which later makes p parse the text with dvp
				// false; U and dvq on the owner are cleared as in G.
				formulaText = pendingText = formula;
				owner.U = false;
				owner.dvq = false;
			} /* method */
			/// <summary>
			/// Replaces the parsed object with an updated clone...
			/// </summary>
			public void i () {
				// The parsed object is cloned and HN is applied at this cell's position before T
				// installs it, which also queues the cell. A NotSupportedException from either
				// step leaves the old object in place.
				if (g != null) {
					try {
						/* have it iterate clone and updated references */
						WWu newObject = (WWu)this.g.Clone(); 
						newObject = newObject.HN(this.y, this.W, this.h);
						this.T(newObject);
					}
					catch (NotSupportedException)
					{
					}
				} /* if */
			} /* method */
			internal void p() {
				// Returns at once when there is no pending text. dvp is set to false if
				// formulaText is filled, to true if only altFormulaText is, and is left alone
				// otherwise; it is restored after parsing.
				if (pendingText == null || pendingText.Length <= 0)
				{
					return;
				}
				bool oldState = owner.dvp;
				if (formulaText != null && formulaText.Length > 0)
				{
					owner.dvp = false;
				}
				else if (altFormulaText != null && altFormulaText.Length > 0)
				{
					owner.dvp = true;
				}
				WWu parsed = null;
				try
				{
					parsed = owner.parser.A(this.h, y, W, pendingText);
					if (parsed == WWu.o)
					{
						// A WWu.o result is logged as 508 rather than thrown.
						owner.X.Y().ss(508, "Invalid formula: " + pendingText);
					}
				}
				catch (WJf ex)
				{
					// With v false, a WJf becomes a WWf 508 after dvp is restored. With v true it
					// is logged and parsed stays null, so T below clears the cell's parsed object.
					if (!owner.v)
					{
						owner.dvp = oldState;
						throw new WWf(508, pO.Fh(ex));
					}
					owner.X.Y().ss(ex.K(), pO.Fh(ex));
				}
				owner.dvp = oldState;
				T(parsed);
				if (parsed != WWu.o)
				{
					pendingText = null;
					formulaText = null;
					altFormulaText = null;
				}
			} /* method */
			/// <summary>
			/// Gets the parsed object...
			/// </summary>
			public WWu j () {
				// Parsing pending text first means the caller sees the newest parsed object.
				this.p();
				return g;
			} /* method */
			/// <summary>
			/// Sets the parsed object...
			/// </summary>
			public void T (WWu newObject) {
				// The cell is first dropped from the volatile list and passed to dvl.h. The old
				// object gets tB(this) and the new one tc(this), and every text cache, including
				// pendingText, is cleared.
				owner.volatileCells.Remove(this);
				owner.dvl.h(this);
				if (g != null) {
					g.tB(this);
				} /* if */
				this.g = newObject;
				if (g != null) {
					g.tc(this);
				} /* if */
				formulaText = null;
				altFormulaText = null;
				pendingText = null;
				// Only a usable object queues the cell with k set to 1; null or WWu.o leaves k as
				// it was. A WAS whose x() is true also puts the cell back in the volatile list.
				if (g != null && g != WWu.o) {
					k = 1;
					if (!owner.pendingCells.Contains(this)) {
						owner.pendingCells.K(this);
					} /* if */
					if (g is WAS && ((WAS)g).x()) {
						owner.volatileCells.Add(this);
					} /* if */
				} /* if */
			} /* method */
			/// <summary>
			/// Releases cell resources...
			/// </summary>
			public void l () {
				// Calls tB(this) on the parsed object but keeps it assigned.
				if (g != null) {
					g.tB(this);
				} /* if */
			} /* method */
		}
	} /* core class */
} /* namespace */
