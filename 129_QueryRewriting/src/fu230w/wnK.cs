/*
 * Turns XML, or content read by the RG parser (which reports '[' and '{' as element events), into
 * a tree of wnB nodes under a given root path. A runs the chosen parser, and the parser calls back
 * into the open, text and close handlers, which keep currentPath as a slash-separated path.
 * OpenElement extends that path, numbers repeated XML paths with [n] suffixes and hangs new nodes
 * below rootPath by matching path prefixes. Ca appends text to the node whose path ends the
 * current one, and CloseElement trims the path and pops openNodes. An exception caught while
 * handling text is rethrown from A once parsing ends.
 */
namespace fu230w
{
	using System;
    using GovT23;

    internal class wnK : Uh, wh
	{
		private wwS<wnB> roots = new wwS<wnB>();

		/// <summary>
		/// Stack of nodes still open, used by CloseElement to attach d to the innermost one.
		/// </summary>
		private wwS<wnB> openNodes = new wwS<wnB>();

		/// <summary>
		/// Every path that has produced a node, used to spot repeated XML paths.
		/// </summary>
		private wwS<string> seenPaths = new wwS<string>();

		/// <summary>
		/// How often each repeated path has come back, used to build its [n] suffix.
		/// </summary>
		private RKZ<string,int> pathCounts = new RKZ<string,int>();

		private string rootPath = "";

		private string currentPath = "";

		private string lastElement = "";

		private bool useQualifiedNames = false;

		private System.Exception error = null;

		internal UTB d = new UTB();

		internal RG dkd = new RG();

		public wnK()
		{
		}

		public wwS<wnB> A(string path, string format, string content, bool qualifiedNames)
		{
			rootPath = path;
			this.useQualifiedNames = qualifiedNames;
			// After setup exactly one of d and dkd is non-null, and the handlers test which one it
			// is to tell XML from the other format.
			if (DK.cx(format, "XML"))
			{
				dkd = null;
				this.roots.Clear();
				d = new UTB();
				d.H((Uh)this);
				d.P(false);
				d.o(true);
                d.Po(content);
            }
			else
			{
				d = null;
				this.roots.Clear();
                dkd = new RG();
                dkd.K(this);
                dkd.g(false);
                dkd.V(true);
                dkd.T(content);
                dkd.o("CacheContent=False");
                dkd.o("TrackNameStackIndexes=True");
                dkd.o("FireEndElementBeforeStackUpdate=True");
                dkd.o("FireEventsOnBrackets=True");
                dkd.P();
            }
			// error is set only in Ca; a cG is rethrown as it is, and any other exception is
			// wrapped in a cG tagged "xml".
			if (error != null)
			{
				if (error is cG)
				{
					throw (cG)error;
				}
				else
				{
					throw new cG("xml", DK.wY(error));
				}
			}
			return this.roots;
		}

		public void vC(string f)
		{
		}

		public void vv(string f)
		{
		}

		public void Ct(int f,string h)
		{
		}

		public void CK(string f,string[] h)
		{
		}

		public void CY(string f)
		{
		}

		public void va(string f)
		{
		}

		public void vh(string f)
		{
		}

		public void Cm(string f, string h)
		{
		}

		public void Ce(string f, string h)
		{
		}

		public void Ci(string name)
		{
			OpenElement(name);
        }

		public void W(string namespaceUri, string localName, string qualifiedName, bool isEmpty)
		{
			// Opening uses the local or qualified name according to the flag, while closing always
			// passes the qualified name.
			if (this.useQualifiedNames)
			{
				OpenElement(qualifiedName);
			}
			else
			{
				OpenElement(localName);
			}
		}

		private void OpenElement(string name)
		{
			lastElement = name;

			bool inArray = false;

			string indexName = "";

			// Ordinary names extend the path and an empty name leaves it unchanged; '[' and '{'
			// add an index segment only when they sit inside an array.
			if (!name.Equals("") && !name.Equals("[") && !name.Equals("{"))
			{
				this.currentPath = this.currentPath + "/" + name;
			}
			else if (name.Equals("[") || name.Equals("{"))
			{
				// The index segment is built from dkd.X at depth - 1, the same level whose entry
				// IsInArray checks.
				int depth = dkd.L() - 1;

				if ((inArray = this.IsInArray(depth)))
				{
					indexName = "[" + dkd.X(depth - 1) + "]";
					this.currentPath = this.currentPath + "/" + indexName;
				}
			}
			// XML only: the second time a path is met it becomes path[1], then path[2], and so on,
			// e.g. /a/b, /a/b[1], /a/b[2]; closing later drops the suffix along with its segment.
			if (this.seenPaths.Contains(this.currentPath) && d != null)
			{
				if (!pathCounts.ContainsKey(this.currentPath))
				{
					pathCounts.fn(this.currentPath, 1);
					this.currentPath += "[1]";
				}
				else
				{
					int count = pathCounts.P(this.currentPath) + 1;
					pathCounts.fn(this.currentPath, count);
					this.currentPath = this.currentPath + "[" + count + "]";
				}
			}
			// A node is created for named elements and for a '{' inside an array, never for '[' or
			// for a '{' outside an array, and only when the path starts with rootPath.
			if (!name.Equals("[") && (!name.Equals("{") || inArray))
			{
				if (this.currentPath.StartsWith(rootPath))
				{
					wnB node = new wnB(!indexName.Equals("") ? indexName : name, "");

					// Node paths are cut to start where the first root's path occurs in
					// currentPath; before any root exists the node simply gets /name.
					if (this.roots.Q() > 0)
					{
						node.i = wwf.F(this.currentPath, this.currentPath.IndexOf(this.roots.G(0).i));
					}
					else
					{
						node.i = "/" + node.A;
					}
					if (d != null)
					{
						for (int index = 0;index < d.H();index++)
						{
							wnm attribute = new wnm();

							attribute.h = d.w(index);
							attribute.l = d.T(index);
							attribute.S = d.b(index);
							node.P.Add(attribute);
						}
					}
					// A path equal to rootPath starts a new root; anything deeper goes under the
					// last root through AddChild.
					if (this.currentPath.Equals(rootPath))
					{
						this.roots.Add(node);
					}
					else
					{
						this.AddChild(this.roots.H(), node);
					}
					this.seenPaths.Add(this.currentPath);
					this.openNodes.Add(node);
				}
			}
		}

		public void Ca(string text)
		{
			try
			{
				if (error == null)
				{
					if (this.roots.Q() > 0 && this.openNodes.Q() > 0)
					{
						// Text is kept only once a root and an open node exist; the DK helper used
						// to process it depends on which parser is active.
						this.AppendText(this.roots, dkd != null ? DK.pb(text,true) : DK.pH(text));
					}
				}
			}
			catch (Exception ex)
			{
				error = ex;
			}
		}

		public void Ch(string name)
		{
			CloseElement(name);
		}

		public void i(string namespaceUri, string localName, string qualifiedName, bool isEmpty)
		{
			CloseElement(qualifiedName);
		}

		private void CloseElement(string name)
		{

			if (!name.Equals(""))
			{
				if (this.currentPath.Length > 0 && this.currentPath.LastIndexOf("/") > -1)
				{
					bool inArray = false, isBracket = false;
					// Closing brackets trim the path only inside an array, undoing the index
					// segment that OpenElement added; any other name always drops the last
					// segment.
					if (name.Equals("]") || name.Equals("}"))
					{
						isBracket = true;
						int depth = dkd.L() - 1;

						if ((inArray = this.IsInArray(depth)))
						{
							this.currentPath = wwf.Yj(this.currentPath, 0, this.currentPath.LastIndexOf("/"));
						}
					}
					else
					{
						this.currentPath = wwf.Yj(this.currentPath, 0, this.currentPath.LastIndexOf("/"));
					}
					// Only for the RG parser: the innermost open node is popped, and d is filled
					// from dkd.T() the first time.
					if (dkd != null && openNodes.Q() > 0 && (!isBracket || inArray))
					{
						wnB node = openNodes.H();

						if (node.d == -1)
						{
							node.d = dkd.T();
						}
						openNodes.k(openNodes.Q() - 1);
					}
				}
			}
		}

		/// <summary>
		/// Walks down the last child at each level until the parent's path length equals the index
		/// of the child's last slash; e.g. parent /r and child /r/x attach at once, since both give
		/// 2. A level with no children takes the child as it is.
		/// </summary>
		private void AddChild(wnB parent, wnB child)
		{
			if (parent.i.Length == child.i.LastIndexOf("/"))
			{
                parent.g.Add(child);
            }
			else
			{
				if (parent.g.Q() > 0)
				{
					this.AddChild(parent.g.H(), child);
				}
				else
				{
                    parent.g.Add(child);
                }
			}
		}

		private void AppendText(wwS<wnB> nodes, string text)
		{
			// Follows the last node at each level until it reaches one whose path ends
			// currentPath.
			wnB node = nodes.H();
			if (this.currentPath.EndsWith(node.i))
			{
				// Text that comes right after a '[' event is quoted and, unless DK.cr holds for
				// the current value, preceded by a comma, building a list like "a","b".
				if (lastElement.Equals("["))
				{
					node.W = DK.cr(node.W) ? node.W + "\"" + text + "\"" : node.W + ",\"" + text + "\"";
				}
				else
				{
					node.W += text;
				}
			}
			else
			{
				this.AppendText(node.g, text);
			}
		}

		private bool IsInArray(int depth)
		{
			// True only when depth is at least 1 and dkd.d at depth - 1 is "[".
			if (depth >= 1)
			{
				if (dkd.d(depth - 1).Equals("["))
				{
					return true;
				}
			}
			return false;
		}

		public void Cf(string f)
		{
		}

		public void X()
		{
		}

		public void e()
		{
		}
	}
}
