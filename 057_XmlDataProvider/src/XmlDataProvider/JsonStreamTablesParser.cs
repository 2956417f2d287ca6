/*
 * Scans the source named by the "uri" setting for table paths and then writes one row per table,
 * each holding the path in its "repeatelement" field. Configure reads the RowScanDepth and
 * DataModel settings and sets up a KKR parser with this instance handed to it. It then runs iN to
 * scan, and collects distinct paths in TablePaths through RecordTable. After the scan, a stored
 * exception in U is thrown. Otherwise the paths are written, and DOCUMENT mode drops paths that
 * lie under one already written.
 */
using System;
using System.Windows.Forms;


namespace XmlDataProvider
{
	internal class JsonStreamTablesParser : OperationBase, ICommand, IRowSink
	{
		/// <summary>
		/// Limit on RecordTable calls before the scan is stopped with R; 0 or less turns the limit
		/// off.
		/// </summary>
		internal int RowScanDepth = 0;
		
		/// <summary>
		/// 0 = DOCUMENT, 1 = FLATTENEDDOCUMENTS, 2 = RELATIONAL, as mapped in Configure; only mode
		/// 0 changes how the paths are written.
		/// </summary>
		internal int DataModelMode = 0;
		
		/// <summary>
		/// Distinct paths in the order RecordTable first saw them; Configure adds "/" when the scan
		/// found none.
		/// </summary>
		internal ItemList2<string> TablePaths = new ItemList2<string>();
		
		internal int RowCount = 0;
		
		public string GetEmptyValue()
		{
			string value = "";
			return value;
		}
		
		public void Configure(IExecutionContext context)
		{
			this.RowScanDepth = StringHelper.bE(context.Ys("RowScanDepth"), 100);
			
			string dataModel = StringHelper.bt(context.Ys("DataModel"), "DOCUMENT");
			// Upper-casing makes the match ignore case, so "relational" selects mode 2; any
			// unlisted value throws.
			dataModel = dataModel.ToUpper();
			if (dataModel.Equals("DOCUMENT"))
			{
				this.DataModelMode = 0;
			}
			else if (dataModel.Equals("FLATTENEDDOCUMENTS"))
			{
				this.DataModelMode = 1;
			}
			else if (dataModel.Equals("RELATIONAL"))
			{
				this.DataModelMode = 2;
			}
			else
			{
				throw new ProviderException("JSONStreamTablesParser", "Invalid DataModel specified: " + dataModel);
			}
			
			// Instantiate the parser to use.
			this.W = new KKR(context);
			this.W.B(this);
			((KKR)this.W).V(StringHelper.bt(context.Ys("tableidentificationoptions"), ""));
			
			SeenSet resultSettings = new SeenSet();
			if (!StringHelper.LJ(context.Ys("resultcodexpath")))
			{
				resultSettings.G(context.Ys("resultcodexpath"), "resultcodexpath");
			}
			if (!StringHelper.LJ(context.Ys("resultsuccesscode")))
			{
				resultSettings.G(context.Ys("resultsuccesscode"), "resultsuccesscode");
			}
			if (!StringHelper.LJ(context.Ys("")))
			{
				resultSettings.G(context.Ys(""), "errormsgxpath");
			}
			
			this.W.V("");
			
			// Parse for structure
			this.iN(context, context.Jb("uri", 0));
			if (this.U != null)
			{
				throw this.U;
			}
			
			// An empty scan still yields one table, the root "/".
			if (this.TablePaths.Ue() == 0)
			{
				this.TablePaths.Add("/");
			}
			
			// paths[0] is written before the loop and becomes the first root, so the loop skips it
			// as equal to roots[0]. A later path is written only if it neither equals nor starts
			// under any root. For example, /a, /a/b and /c give rows for /a and /c. Adding "/"
			// before StartsWith keeps /ab from counting as under /a.
			if (this.DataModelMode == 0)
			{
				string[] paths = this.TablePaths.O(typeof(string));
				paths = StringHelper.uB(paths);
				ItemList2<string> roots = new ItemList2<string>();
				roots.Add(paths[0]);
				IRequestParameters row = context.Co();
				row.CD("*");
				row.sh("repeatelement", paths[0]);
				context.CJ();
				foreach (string path in paths)
				{
					bool isNew = true;
					using (SequenceCursor<string> cursor = roots.Up())
					{
						while (cursor.MoveNext())
						{
							if (path.Equals(cursor.Current) || path.StartsWith(cursor.Current.EndsWith("/") ? cursor.Current : cursor.Current + "/"))
							{
								isNew = false;
								break;
							}
						}
					}
					if (isNew)
					{
						row = context.Co();
						row.CD("*");
						row.sh("repeatelement", path);
						context.CJ();
						roots.Add(path);
					}
				}
			}
			else
			{
				// Other modes write every collected path, with no nesting check.
				for (int index = 0; index < this.TablePaths.Ue(); index++)
				{
					IRequestParameters row = context.Co();
					row.CD("*");
					row.sh("repeatelement", this.TablePaths.fg(index));
					context.CJ();
				}
			}
		}
		
		public void RecordTable(IExecutionContext context)
		{
			// The count rises before the check, so with RowScanDepth 100 the 101st call runs R and
			// records nothing.
			this.RowCount = this.RowCount + 1;
			if (this.RowScanDepth > 0 && this.RowCount > this.RowScanDepth)
			{
				this.R();
			}
			else
			{
				// The path comes from the repeatelement field of context.Co(); a path already in
				// the list is ignored.
				string path = context.Co().YY("repeatelement");
				if (!this.TablePaths.Contains(path))
				{
					this.TablePaths.Add(path);
					// Past 100000 distinct paths, R is run and the scan fails with a
					// ProviderException.
					if (this.TablePaths.Ue() > 100000)
					{
						this.R();
						throw new ProviderException("XmlTables", "Too many tables have been identified.  Please ensure your path and DataModel are set correctly based on the file structure.");
					}
				}
			}
		}
	}
}
