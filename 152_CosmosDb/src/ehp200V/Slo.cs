using ehp200V.KdTa;
using System;
using System.Collections.Generic;

namespace ehp200V
{
	/// <summary>
	/// Event handler that turns parser events from JSON or XML input into an Slx element tree
	/// rooted at the requested path.
	/// </summary>
	class Slo : Kl, gQ
	{
		// List of all the elements in the Doc
		private gYp<Slx> Ele = new gYp<Slx>();

		// List of all the open elements inside the xPath
		private gYp<Slx> xEle = new gYp<Slx>();

		// To check if the element already exists
		private gYp<string> eChk = new gYp<string>();

		private gna<string, int> evIndex = new gna<string, int>();

		// Path to look for the chosen element
		private string xPath = "";

		// Tracks the current xPath
		private string cxPath = "";

		private String lPath = "";

		// Selects which event argument names the element
		private bool NXMLRes = false;

		// Exception check
		private Exception ex = null;

		/*SAX writer used for XML sources*/
		internal Kjv sWriter = new Kjv();

		/*JSON reader used for other sources*/
		internal gK jWriter = new gK();

		public Slo()
		{
		}

		/// <summary>
		/// Each call resets the element list but keeps earlier path state, so one instance is meant
		/// for one parse.
		/// </summary>
		public gYp<Slx> k(String xPath, String dataType, String jsonString, bool useNewXMLMethod)
		{
			this.xPath = xPath;
			this.NXMLRes = useNewXMLMethod;
			if (dZ.Ik(dataType, "XML"))
			{
				// Only one reader is non-null at a time; later code tells XML from JSON by which
				// reader is null.
				jWriter = null;
				Ele.Clear();
				this.sWriter = new Kjv();
				this.sWriter.I(this);
				this.sWriter.q(false);
				this.sWriter.B(true); //also cache content
				this.sWriter.IU(jsonString);
			}
			else
			{
				sWriter = null;
				Ele.Clear();
				this.jWriter = new gK();
				this.jWriter.j((gQ) this);
				this.jWriter.m(false);
				this.jWriter.D(true); //also cache content
				this.jWriter.t(jsonString);

				this.jWriter.v("CacheContent=False");
				this.jWriter.v("TrackNameStackIndexes=True");
				this.jWriter.v("FireEndElementBeforeStackUpdate=True");
				this.jWriter.v("FireEventsOnBrackets=True");

				this.jWriter.j();
			}

			// Errors caught inside the callbacks are stored and rethrown only after parsing ends;
			// anything that is not already a CQ is wrapped in one.
			if (this.ex != null)
			{
				if (this.ex is CQ)
				{
					throw (CQ) this.ex;
				}
				throw new CQ("xml", dZ.AE(this.ex));
			}
			return Ele;
		}

		/*===========================================================
		 * Parser operations
		 ============================================================*/

		// Handlers not needed

		public void fA(String localName)
		{
		}

		public void fV(String localName)
		{
		}

		public void Q(int iVal, String localName)
		{
		}

		public void ff(String localName, string[] attributes)
		{
		}

		public void C(String localName)
		{
		}

		public void fe(String localName)
		{
		}

		public void fX(String localName)
		{
		}

		public void fg(String localName, String attrName)
		{
		}

		public void fd(String localName, String attrName)
		{
		}
		/*-------- End of not needed handlers ----------*/

		public void Q(String content)
		{
			constructDOM(content);
		}

		// Called due to a start element event
		public void r(String q, String n, String localName, bool z)
		{
			// Add up the element name to build the path
			if (this.NXMLRes)
			{
				constructDOM(localName);
			}
			else
			{
				constructDOM(n);
			}
		}

		/// <summary>
		/// Names extend the current path; "[" and "{" add an "[index]" step only when the enclosing
		/// container is an array.
		/// </summary>
		private void constructDOM(String n)
		{
			// Track the last path found so arrays can be handled when values are added
			this.lPath = n;
			/* Check if the event is 'startObject' or 'endObject' type */
			bool isArray = false;
			String tArrCnt = "";
			if (!(n.Equals("") || n.Equals("[") || n.Equals("{")))
			{
				this.cxPath = this.cxPath + "/" + n; //set key for the value
			}
			else if (n.Equals("[") || n.Equals("{"))
			{
				// This reads from the JSON reader and assumes bracket events come only from JSON
				// input.
				int stackIndex = jWriter.a() - 1;
				if (isArray = isArrayObject(stackIndex))
				{
					tArrCnt = "[" + jWriter.a(stackIndex - 1) + "]";
					this.cxPath = this.cxPath + "/" + tArrCnt;
				}
			}
			// Need to check to remove duplicate array dataset
			if (eChk.Contains(cxPath) && this.sWriter != null)
			{
				if (!evIndex.ContainsKey(cxPath))
				{
					evIndex.B(cxPath, 1);
					cxPath = cxPath + "[1]";
				}
				else
				{
					int lI = evIndex.c(cxPath) + 1;
					evIndex.B(cxPath, lI);
					cxPath = cxPath + "[" + lI + "]";
				}
			}

			// Brackets make no element, except an object that is an array item.
			if (n.Equals("[") || (n.Equals("{") && !isArray))
			{
				return;
			}

			// This is a prefix match, so the path "/a" also takes in "/ab".
			if (cxPath.Equals(xPath) || (Ele.L() > 0 && cxPath.StartsWith(xPath))) // proceed if inside xPath
			{
				/* Create Element object */
				tEleCreate(n, tArrCnt);
			}
		}

		private void tEleCreate(String n, String tArrCnt)
		{
			Slx tEle = new Slx(!tArrCnt.Equals("") ? tArrCnt : n, "");
			if (Ele.L() > 0)
			{
				// Paths are made relative to the first root element's path by cutting off
				// everything before it.
				tEle.X = gYZ.G(cxPath, cxPath.IndexOf(Ele.I(0).X));
			}
			else
			{
				tEle.X = "/" + tEle.U;
			}
			/* Add attributes to the element */
			if (this.sWriter != null)
			{
				for (int i = 0; i < sWriter.E(); i++)
				{
					ElementAttribute att = new ElementAttribute();
					att.U = this.sWriter.k(i);
					att.T = this.sWriter.p(i);
					att.B = this.sWriter.L(i);
					tEle.R.Add(att);
				}
			}
			/* Add the element to the document tree */
			if (cxPath.Equals(xPath))
			{
				Ele.Add(tEle);
			}
			else
			{
				addNode(Ele.Y(), tEle);
			}
			this.eChk.Add(cxPath);
			/* Add the element to xPath list */
			xEle.Add(tEle);
		}

		// Called due to a value event
		public void K(String content)
		{
			try
			{
				// Values are dropped after the first error, or when no element is open.
				if ((this.ex == null) && (this.Ele.L() > 0 && this.xEle.L() > 0))
				{
					// JSON values and XML values are decoded by different helpers.
					addValueToDoc(this.Ele, (jWriter != null) ? dZ.PL(content, true) : dZ.qA(content));
				}
			}
			catch (Exception ex)
			{
				this.ex = ex;
			}
		}

		public void j(String localName)
		{
			closeDOM(localName);
		}

		public void n(String q, String n, String localName, bool z)
		{
			closeDOM(localName);
		}

		/// <summary>
		/// Closing brackets pop the path only for array items, matching how constructDOM pushes
		/// them.
		/// </summary>
		private void closeDOM(String localName)
		{
			if (!localName.Equals(""))
			{
				if (cxPath.Length > 0 && cxPath.LastIndexOf("/") > -1)
				{
					bool isArray = false;
					bool isArrEvent = false; 
					/* Check if the event is 'startObject' or 'endObject' type */
					if (localName.Equals("]") || localName.Equals("}"))
					{
						isArrEvent = true;
						int stackIndex = jWriter.a() - 1;
						if (isArray = isArrayObject(stackIndex))
						{
							cxPath = gYZ.x(cxPath, 0, cxPath.LastIndexOf("/"));
						}
					}
					else
					{
						cxPath = gYZ.x(cxPath, 0, cxPath.LastIndexOf("/"));
					}
					/* Pop the stack */
					if ((jWriter != null) && (xEle.L() > 0) && !(isArrEvent && !isArray))
					{
						Slx tEle = xEle.Y();
						/* remember the node type from the reader */
						if (tEle.ctv == -1)
						{
							tEle.ctv = jWriter.G();
						}
						xEle.v(xEle.L() - 1);
					}
				}
			}
		}

		public void H()
		{
		}

		public void W()
		{
		}

		/*=============================================
		 * Common operations
		 ==============================================*/
		private void addNode(Slx tll, Slx tEle)
		{
			/* Add Element to the given root element */
			if (tll.X.Length == tEle.X.LastIndexOf("/"))
			{
				tll.O.Add(tEle);
			}
			else
			{
				if (tll.O.L() > 0)
				{
					addNode(tll.O.Y(), tEle);
				}
				else
				{
					/* If there happens to be no parent node to the child node */
					tll.O.Add(tEle);
				}
			}
		}

		private void addValueToDoc(gYp<Slx> tList, String content)
		{
			Slx tEle = tList.Y();
			if (cxPath.EndsWith(tEle.X))
			{
				// Values directly inside an array are kept as a quoted, comma-separated list, e.g.
				// "a","b".
				if (this.lPath.Equals("["))
				{
					tEle.b = dZ.rK(tEle.b) ? tEle.b + "\"" + content + "\"" : tEle.b + ",\"" + content + "\"";
				}
				else
				{
					tEle.b += content;
				}
			}
			else
			{
				addValueToDoc(tEle.O, content);
			}
		}

		/// <summary>
		/// Reports whether the stack entry below the given index is "[", meaning the container is
		/// an array item.
		/// </summary>
		private bool isArrayObject(int tsIndex)
		{
			if (tsIndex < 1)
			{
				return false;
			}
			return jWriter.G(tsIndex - 1).Equals("[");
		}

		public void l(String localName)
		{
		}
	}
}
