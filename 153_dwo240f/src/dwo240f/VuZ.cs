/*
 * Scans an XML source to find its repeating elements and reports each one as an output item with a
 * "repeatelement" attribute. Exec reads RowScanDepth and DataModel, wires a VBW parser back to
 * this object, parses the "uri" input through Lf, and then pushes the collected paths. During
 * parsing, gY receives each row, counts it in H and adds any new repeatelement value to L until
 * the depth limit in O is reached. The data model code in c decides whether nested paths are
 * collapsed.
 */
using System;
using MelmeTro;
using ds9d0ef;
using dwo73b0;
using ds9d9b9;
using ds9df5d;
using dwo73e7;
namespace dwo240f
{
	internal class VuZ : VuN, RSBOperation, WA
	{
		public string Info()
		{
			string res = "";
			return res;
		}

		public void Exec(RSBContext C)
		{
			// Sets the int field O. The base.O checked below is the inherited member this field
			// hides, and it holds any error stored during parsing.
			O = LA.LQ(C.GetInput("RowScanDepth"), 100);
			string dataModel = LA.LU(C.GetInput("DataModel"), "DOCUMENT").ToUpper();
			if (dataModel.Equals("DOCUMENT"))
			{
				c = 0;
			}
			else if (dataModel.Equals("FLATTENEDDOCUMENTS"))
			{
				c = 1;
			}
			else if (dataModel.Equals("RELATIONAL"))
			{
				c = 2;
			}
			else
			{
				throw new RSBException("JSONStreamTablesParser", "Invalid DataModel specified: " + dataModel);
			}
			VBW tableParser = new VBW(C);
			dud = tableParser;
			dud.H(this);
			tableParser.n(LA.LU(C.GetInput("tableidentificationoptions"), ""));
			JAC knownCodes = new JAC();
			if (!LA.Gh(C.GetInput("resultcodexpath")))
			{
				knownCodes.j(C.GetInput("resultcodexpath"), "resultcodexpath");
			}
			if (!LA.Gh(C.GetInput("resultsuccesscode")))
			{
				knownCodes.j(C.GetInput("resultsuccesscode"), "resultsuccesscode");
			}
			if (!LA.Gh(C.GetInput("errormsgxpath")))
			{
				knownCodes.j(C.GetInput("errormsgxpath"), "errormsgxpath");
			}
			dud.j("");
			Lf(C, C.GetInput("uri", 0));
			// An error captured during parsing is rethrown here instead of being lost.
			if (base.O != null)
			{
				throw base.O;
			}
			// When no rows were found, the whole document becomes the single table "/" if
			// tableParser.i() is true; otherwise the parse is treated as failed.
			if (L.Lq() == 0)
			{
				if (tableParser.i())
				{
					L.Add("/");
				}
				else
				{
					throw new RSBException("XML Parsing", "Unexpected state reached while parsing XML document.");
				}
			}
			if (this.c == 0)
			{
				// In DOCUMENT mode the paths pass through LA.sc and the first one is always
				// pushed. Each later path is pushed only if it is neither equal to nor nested
				// under a path already kept, so temp[0] meets itself in the loop and is not pushed
				// twice.
				string[] temp = L.t(typeof(string));
				temp = LA.sc(temp);
				if (temp.Length > 0)
				{
					gEA<string> paths = new gEA<string>();
					paths.Add(temp[0]);
					RSBItem outputItem = C.GetOutputItem();
					outputItem.ClearAttrs("*");
					outputItem.SetAttr("repeatelement", temp[0]);
					C.PushItem();
					foreach (string check in temp)
					{
						bool addThis = true;
						foreach (string existing in paths)
						{
							// Path prefix: "/a/b/c" is dropped when "/a/b" is kept, "/a/bc" is not.
							if (check.Equals(existing) || check.StartsWith(existing.EndsWith("/") ? existing : existing + "/"))
							{
								addThis = false;
								break;
							}
						}
						if (addThis)
						{
							outputItem = C.GetOutputItem();
							outputItem.ClearAttrs("*");
							outputItem.SetAttr("repeatelement", check);
							C.PushItem();
							paths.Add(check);
						}
					}
				}
			}
			else
			{
				// Other data models push every discovered path in discovery order, with no
				// filtering.
				for (int i = 0; i < L.Lq(); i++)
				{
					RSBItem outputItem = C.GetOutputItem();
					outputItem.ClearAttrs("*");
					outputItem.SetAttr("repeatelement", L.EN(i));
					C.PushItem();
				}
			}
		}

		public void gY(RSBContext C)
		{
			H++;
			// An O of zero or less means no limit. With the default of 100, rows 1 to 100 are
			// recorded, and row 101 calls a() and is ignored.
			if (this.O > 0 && H > this.O)
			{
				a();
				return;
			}
			string repeatElement = C.GetOutputItem().GetAttr("repeatelement");
			if (!L.Contains(repeatElement))
			{
				L.Add(repeatElement);
				// Only distinct paths count toward the 100000 cap; going over it stops parsing
				// through a() before throwing.
				if (L.Lq() > 100000)
				{
					a();
					throw new RSBException("XmlTables", "Too many tables have been identified.  Please ensure your path and DataModel are set correctly based on the file structure.");
				}
			}
		}

		internal int O = 0;
		internal int c = 0;
		internal gEA<string> L = new gEA<string>();
		internal int H = 0;
	}
}
