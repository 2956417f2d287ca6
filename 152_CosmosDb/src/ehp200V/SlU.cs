using System;

namespace ehp200V
{
	/**
	 * A utility class for manipulating element trees.
	 */
	internal class SlU
	{

		private SlU()
		{
		}

		/**
		 * Add an element at the given node path
		 * @param root - Nodes to search from
		 * @param eleList - Element to add
		 * @param pList - Node path where the element has to be added
		 */
		public static void R(gYp<Slx> root, Slx eleList, String[] pList)
		{
			// Traverse the list of Nodes from the root
			Slx tt = new Slx();
			bool lastNodeHasVal = false;
			String path = "";
			for (int i = 0; i < pList.Length; i++)
			{
				String path_arr = pList[i];
				path += "/" + path_arr; // appending path from the start
				lastNodeHasVal = ((i == (pList.Length - 1)) && (pList[i].IndexOf('@') > -1)); // check for last element that has value
				if (lastNodeHasVal)
				{
					path_arr = pList[i].Substring(0, (pList[i].IndexOf('@')));
				}
				tt = new Slx();
				for (int j = 0; j < root.L(); j++)
				{
					if (path_arr.Equals(root.I(j).U))
					{
						tt = root.I(j);
					} // node was found which matches the node element
				}
				// A missing step is created with its full path, and root is moved into it, so
				// later steps search its children.
				if (dZ.rK(tt.U)) // if node was not found
				{
					// Create a new node, name it, give it a path, and add it to the collection
					tt = new Slx();
					tt.U = path_arr;
					tt.X = path;
					root.Add(tt);
					root = tt.O;
				}
				else
				{
					// found root element, need to traverse element underneath the found root element
					root = tt.O;
				}
			}
			// add the element to the created (or existing) element of the tree
			if (tt != null)
			{
				tt.O.Add(eleList);
			}
		}

		public static void v(gYp<Slx> root, gYp<Slx> eleList, int vIndex)
		{
			/* false since we are not parsing objects */
			R(root, eleList, vIndex, false);
		}

		/// <summary>
		/// Merges the elements of eleList into root, matching by name, case-insensitively when
		/// bJSON is set. vIndex picks how repeated elements are handled: 0 inserts, 1 matches by a
		/// key child.
		/// </summary>
		public static void R(gYp<Slx> root, gYp<Slx> eleList, int vIndex, bool bJSON)
		{
			/* Match the children of doc with the root element */
			String name = "";
			bool match = false;

			for (int mListCount = 0; mListCount < eleList.L(); mListCount++)
			{
				bool dDupCheck = false; /* Track duplicate elements */
				Slx fEle = eleList.I(mListCount);
				bool sameName = (bJSON && dZ.Ik(name, fEle.U)) || (!bJSON && name.Equals(fEle.U));
				// A run of same-named elements after an unmatched one is appended without
				// searching again.
				if (sameName && !match)
				{ /* same element without a match don't need to compare again */
					root.Add(eleList.I(mListCount));
					continue;
				}
				name = fEle.U;
				match = false;
				for (int i = 0; i < root.L(); i++)
				{
					Slx c = root.I(i);
					if (((bJSON && dZ.Ik(fEle.U, c.U)) || (!bJSON && fEle.U.Equals(c.U))))
					{
						match = dDupCheck = true;
						// Elements are merged only when the new one has children or attributes and
						// neither side is flagged to repeat.
						if (!((fEle.O.L() <= 0 && fEle.R.L() <= 0) || fEle.C || c.C))
						{ /* only merge if one is not flagged to be repeated */
						  /* An equal element is found add the element's children to root */
							if (c.O.L() > 0 || fEle.O.L() > 0)
							{
								R(c.O, fEle.O, vIndex, bJSON);
							}
							else
							{
								c.b = fEle.b;
							}
							x(c.R, fEle.R, bJSON);
							break;
						}
						if (fEle.C || c.C)
						{ /* These will not be merged */
							// Mode 0: a leaf is inserted before the match, and an empty match is
							// removed so the new element takes its place.
							if (vIndex == 0)
							{
								if (fEle.O.L() > 0)
								{
									while (fEle.U.Equals(c.U))
									{
										Slx sTle = c.B();
										v(sTle.O, fEle.O, vIndex);
										/* Insert and increment to adjustment for update */
										root.Y(i++, sTle);
										if (mListCount + 1 >= eleList.L())
										{
											i = root.L();
											break;
										}
										mListCount++;
										fEle = eleList.I(mListCount);
									}
								}
								else
								{
									bool emptyTarget = c.O.L() == 0 && c.R.L() == 0;
									if (!fEle.C)
									{
										fEle.C = true;
									}
									root.v(fEle, i);
									if (emptyTarget)
									{
										root.v(i + 1);
									}
									else
									{
										i++;
									}
									break;
								}
							}
							else if (vIndex == 1)
							{
								Slx aTele = null;
								/* Find the key element */
								foreach (Slx tChk in fEle.O)
								{
									if (tChk.I)
									{
										aTele = tChk;
										break;
									}
								}
								bool pFound = false;
								if (aTele == null)
								{
									throw new CQ("500", "Unable to find a key on element " + fEle.U + ".");
								}
								while (fEle.U.Equals(c.U))
								{
									Slx tTele = null;
									foreach (Slx tChk in c.O)
									{
										if (tChk.U.Equals(aTele.U))
										{
											tTele = tChk;
											break;
										}
									}
									if (tTele != null && aTele.U.Equals(tTele.U) && aTele.b.Equals(tTele.b))
									{ /* value of the key needs to be equal */
										v(c.O, fEle.O, vIndex);
										i = root.L();
										pFound = true;
										break;
									}
									if (i + 1 >= root.L())
									{
										throw new CQ("500", "Unable to match key " + aTele.b + " with an existing key!");
									}
									i++;
									c = root.I(i);
								}
								if (!pFound)
								{
									root.v(fEle, i++);
								}
							}
						}
						else
						{ /* Take over the value of the element */
							// A plain leaf only replaces the value and type, leaving attributes as
							// they are.
							c.b = fEle.b;
							c.ctu = fEle.ctu;
							c.ctv = fEle.ctv;
							break;
						}
					}
				}
				// An element with no name match is added at the end.
				if (!dDupCheck)
				{
					root.Add(eleList.I(mListCount));
				}
			}
		}

		/**
		 * Compare and merge elements' attributes
		 */
		public static void x(gYp<ElementAttribute> rAtts, gYp<ElementAttribute> eAtt, bool bJson)
		{
			for (int idx = 0; idx < eAtt.L(); idx++)
			{
				bool cFound = false;
				ElementAttribute fEle = eAtt.I(idx);
				for (int jdx = 0; jdx < rAtts.L(); jdx++)
				{
					ElementAttribute sEle = rAtts.I(jdx); /* compared element */
					bool isEqual = (bJson && dZ.Ik(fEle.T, sEle.T)) || (!bJson && fEle.T.Equals(sEle.T));
					if (isEqual)
					{
						cFound = true;
						sEle.B = fEle.B;
						break;
					}
				}
				if (!cFound)
				{
					rAtts.Add(eAtt.I(idx));
				}
			}
		}

		/// <summary>
		/// Moves matching elements out of root into the result. An attribute that is missing does
		/// not count against the match.
		/// </summary>
		public static gYp<Slx> v(gYp<Slx> root, String node, String[] attrNames, String[] attrValues)
		{
			gYp<Slx> res = new gYp<Slx>();
			for (int I = 0; I < root.L(); I++)
			{
				Slx tEle = root.D(I);
				if (tEle.U.Equals(node))
				{
					bool match = true;
					if (((attrNames != null && attrValues != null) && (attrNames.Length == attrValues.Length)))
					{
						/* Attributes to match for same node */
						for (int j = 0; j < attrNames.Length; j++)
						{
							bool attrNameExists = false;
							for (int q = 0; q < tEle.R.L() && !attrNameExists; q++)
							{
								ElementAttribute tAtt = tEle.R.D(q);
								if (tAtt.T.Equals(attrNames[j]))
								{
									attrNameExists = true;
									if (!tAtt.B.Equals(attrValues[j]))
									{
										match = false;
										break;
									}
								}
							}
							if (!match)
							{
								break;
							}
						}
					}
					if (match) /* Add only on match */
					{
						res.Add(tEle);
						root.v(I); /* remove added element from the temporary root */
						// Step back after removal so the next element is not skipped.
						I--;
					}
				}
			}
			return res;
		}

		public static String Y(gYp<Slx> root)
		{
			String jsonString = BuildJson(root, new KS());
			return jsonString;
		}

		/// <summary>
		/// The flag is static and stays set for later Y calls, so calls on different threads affect
		/// each other.
		/// </summary>
		public static String w(gYp<Slx> root, bool zReq)
		{
			postProcess = zReq;
			return Y(root);
		}

		// Whether the built document is passed through the final processing step
		private static bool postProcess = true;

		/* Build the Document from the Root container */
		private static String BuildJson(gYp<Slx> root, KS jS)
		{
			nKT<String> j = new nKT<String>();
			foreach (Slx tEle in root)
			{
				String objVal = tEle.b; /* Empty if Complex object */
				int objType = ToValueType(tEle.ctv);
				if (tEle.O.L() == 0)
				{ /* Primitive object */
					objVal = tEle.b.Trim();
					if (tEle.ctv == 1)
					{ /* Array */
						if (!dZ.rK(objVal))
						{
							if (objVal[0] != '[')
							{
								objVal = "[" + objVal;
							}
							if (objVal[objVal.Length - 1] != ']')
							{
								objVal += "]";
							}
						}
						else
						{
							objVal = "[]";
						}
					}
					if (tEle.ctv == 0)
					{ /* Object */
						if (!dZ.rK(objVal))
						{
							if (objVal[0] != '{')
							{
								objVal = "{" + objVal;
							}
							if (objVal[objVal.Length - 1] != '}')
							{
								objVal += "}";
							}
						}
						else
						{
							objVal = "{}";
						}
					}
				}
				if (!(dZ.rK(objVal) && !(tEle.R.L() > 0)))
				{
					String vIndexer = "";
					// A repeated path gets an index equal to its earlier count, e.g. the third
					// "/a" becomes "/a[2]".
					if (j.Contains(tEle.X))
					{
						vIndexer = CountOccurrences(j, tEle.X);
					}
					/* push element attributes - these won't have elements in it */
					foreach (ElementAttribute att in tEle.R)
					{
						jS.Y(NormalizeKey(tEle.X) + vIndexer + "@" + att.T, att.B);
					}
					jS.U(NormalizeKey(tEle.X) + vIndexer, objVal, objType);
					j.Add(tEle.X);
				}
				if (tEle.O.L() > 0)
				{
					BuildJson(tEle.O, jS);
				}
			}
			// Each recursive call applies the final step to the whole builder, not just its own
			// part.
			return postProcess ? dZ.qT(jS.ToString()) : jS.ToString();
		}

		private static int ToValueType(int type)
		{
			// Types -1, 0 and 1 share one value type; unknown codes fall back like type 2.
			if (type == -1 || type == 0 || type == 1)
			{
				return So<Sx>.ajv;
			}
			else if (type == 2)
			{
				return So<Sx>.x;
			}
			else if (type == 3)
			{
				return So<Sx>.e;
			}
			else if (type == 4)
			{
				return So<Sx>.M;
			}
			else if (type == 5)
			{
				return So<Sx>.u;
			}
			return So<Sx>.x;
		}

		private static String NormalizeKey(String key)
		{ /* checking if it is a multiple level element with same element names, eg: name.name.name*/
			return dZ.gw(key, "/[", "[");
		}

		private static String CountOccurrences(nKT<String> napc, String fName)
		{
			int iCount = 0;
			gYa<string> names = napc.o();
			try
			{
				while (names.MoveNext())
				{
					String eName = names.Current;
					if (eName.Equals(fName))
					{
						iCount++;
					}
				}
			}
			finally
			{
				if (names != null)
				{
					((IDisposable) names).Dispose();
				}
			}
			String rVal = "[" + iCount + "]";
			return rVal;
		}

		/**
		 *  Removes the elements named like the first element found at the given path
		 */
		public static void s(gYp<Slx> root, String cl)
		{
			foreach (Slx tEle in root)
			{
				if (dZ.Ik(tEle.X, cl))
				{
					v(root, tEle.U, new String[0], new String[0]);
					return;
				}
				s(tEle.O, cl);
			}
		}
	}
}
