/*
 * Rewrites expression trees by swapping mapped projections, and decides for each projected item
 * what goes into the output lists. substituteInto walks function calls, binary and comparison
 * operators, negations and groups, rebuilding each node from its substituted children, while
 * equivalent compares two trees by structure. emitAll first checks whether any item of its match
 * list is "*", then passes each item to emitCorrelation, which may build a correlated replacement
 * from the table that p finds and adds to sE, all and repl. mapToImages gives each entry of SG an
 * image name and returns a map from entries to GFF nodes carrying those names. The ue override
 * here produces no statement.
 */
using System;

namespace dpp230u
{
	internal class NoExpandStarTranslator : NoBatchTranslator
	{
		public NoExpandStarTranslator(SqlConversionPipeline pipeline)
			: base(pipeline)
		{
		}

		/// <summary>
		/// Always returns null, so this translator yields no rewritten statement of its own.
		/// </summary>
		protected override GTz ue(SqlConversionPipeline conv, IDerivedColumns derCols)
		{
			GTz outStatement = null;

			return outStatement;
		}

		/// <summary>
		/// Builds a tree in which each GOT node that is a key of mapAtoS is replaced by its mapped
		/// value. The lookup is tried before the type checks, so a mapped GFE is replaced whole
		/// rather than rebuilt. GXs, GXp and any unlisted kind come back as the same instance, and
		/// the other listed kinds are rebuilt from substituted children. Example: for a GOz a+b
		/// with a mapped to x, the result is a new GOz x+b with the same A() operator.
		/// </summary>
		protected static GOF substituteInto(GOF stmt, dna<GOT, GOT> mapAtoS)
		{
			GOF result = null;

			if (stmt is GOT && mapAtoS.ContainsKey((GOT)stmt))
			{
				result = mapAtoS.l((GOT)stmt);
			}
			else if (stmt is GXs || stmt is GXp)
			{
				result = stmt;
			}
			else if (stmt is GFE)
			{
				GFE funcInst = (GFE)stmt;
				GOn<GOF> substArgs = new GOn<GOF>();
				GOE<GOF> it = funcInst.J().T();
				try
				{
					while (it.MoveNext())
					{
						var oldArg = it.get_Current();
						GOF newArg = substituteInto(oldArg, mapAtoS);
						substArgs.Add(newArg);
					}
				}
				finally
				{
					if (it != null)
					{
						it.Dispose();
					}
				}
				// The rebuilt call keeps the original i() and W() values and takes only the
				// substituted argument list.
				GFE newFuncInst = new GFE(funcInst.i(), funcInst.W(), substArgs);
				result = newFuncInst;
			}
			else if (stmt is GOz)
			{
				GOz binop = (GOz)stmt;
				GOF leftOp = substituteInto(binop.U(), mapAtoS);
				GOF rightOp = substituteInto(binop.H(), mapAtoS);
				GOz newBinop = new GOz(leftOp, binop.A(), rightOp);
				result = newBinop;
			}
			else if (stmt is GFG)
			{
				GFG compOp = (GFG)stmt;
				GOF leftOp = substituteInto(compOp.q(), mapAtoS);
				GOF rightOp = substituteInto(compOp.W(), mapAtoS);
				GFG newCompOp = new GFG(leftOp, compOp.Y(), rightOp);
				result = newCompOp;
			}
			else if (stmt is GFB)
			{
				GFB neg = (GFB)stmt;
				GOF notted = substituteInto(neg.n(), mapAtoS);
				GFB newNeg = new GFB(notted);
				result = newNeg;
			}
			else if (stmt is GFq)
			{
				GFq group = (GFq)stmt;
				// The array is sized from J() before the loop, so the rebuilt group keeps the same
				// element count and order.
				GOF[] newElements = new GOF[(group.J()).Length];
				int idx = 0;
				foreach (var expr in group.J())
				{
					GOF newExpr = substituteInto(expr, mapAtoS);
					newElements[idx++] = newExpr;
				}
				GFq newGroup = new GFq(newElements);
				result = newGroup;
			}
			else
			{
				result = stmt;
			}

			return result;
		}

		/// <summary>
		/// Returns the first element of S that matches x, or null. An element matches when its W()
		/// equals x's i(), unless both are GFE, or when it is equivalent to x. The name test runs
		/// first for each element, and the order of S decides which match wins.
		/// </summary>
		private static GOT transitiveMatch(GOT x, GOn<GOT> S)
		{
			GOT result = null;

			GOE<GOT> it = S.T();
			try
			{
				while (it.MoveNext())
				{
					var elem = it.get_Current();

					if (BasicSQLUtils.equals(elem.W(), x.i()) && !(elem is GFE && x is GFE))
					{
						result = elem;
						break;
					}

					if (equivalent(elem, x))
					{
						result = elem;
						break;
					}
				}
			}
			finally
			{
				if (it != null)
				{
					it.Dispose();
				}
			}

			return result;
		}

		/// <summary>
		/// Compares two nodes by structure, and both must be of the same listed kind; any other
		/// pair, including mixed kinds, yields false. GFF compares only i(). GFE compares i(), then
		/// the argument count, then each argument in order. GOz and GFG compare their operator and
		/// then both operands.
		/// </summary>
		private static bool equivalent(GOF x, GOF y)
		{
			bool result = false;

			if ((x is GFF) && (y is GFF))
			{
				result = BasicSQLUtils.equals(((GFF)x).i(), ((GFF)y).i());
				return result;
			}

			if (x is GFE && y is GFE)
			{
				GFE funcInstX = (GFE)x;
				GFE funcInstY = (GFE)y;

				if (!BasicSQLUtils.equals(funcInstX.i(), funcInstY.i()))
				{
					result = false;
					return result;
				}

				GOn<GOF> argsX = funcInstX.J();
				GOn<GOF> argsY = funcInstY.J();

				if (argsX.B() != argsY.B())
				{
					result = false;
					return result;
				}

				for (int k = 0; k < argsX.B(); k++)
				{
					if (!equivalent(argsX.c(k), argsY.c(k)))
					{
						result = false;
						return result;
					}
				}

				result = true;
				return result;
			}

			if (x is GFU && y is GFU)
			{
				result = equivalent(((GFU)x).Pe(), ((GFU)y).Pe());
				return result;
			}

			if (x is GXs && y is GXs)
			{
				GXs colX = (GXs)x;
				GXs colY = (GXs)y;

				if (colX.J() && colY.J())
				{
					// When only one side has a null R(), the two references are not equal.
					result = (colX.Y() == colY.Y())
							 && BasicSQLUtils.equals(colX.F(), colY.F())
							 && (colX.R() == null ? colY.R() == null
								: colX.R().Equals(colY.R()));
				}
				else
				{
					// When either column fails J(), the test falls back to the oz() values: F() is
					// compared with == and i() with Equals, with two nulls counted as equal.
					GXh selX = colX.oz();
					GXh selY = colY.oz();

					result = selX.F() == selY.F() && (selX.i() == null ? selY.i() == null
													  : selX.i().Equals(selY.i()));
				}

				return result;
			}

			if (x is GOz && y is GOz)
			{
				result = ((GOz)x).A() == ((GOz)y).A() && equivalent(((GOz)x).U(), ((GOz)y).U()) && equivalent(((GOz)x).H(), ((GOz)y).H());
				return result;
			}

			if (x is GFG && y is GFG)
			{
				result = ((GFG)x).Y() == ((GFG)y).Y() && equivalent(((GFG)x).q(), ((GFG)y).q()) && equivalent(((GFG)x).W(), ((GFG)y).W());
				return result;
			}

			if (x is GFB && y is GFB)
			{
				GFB negX = (GFB)x;
				GFB negY = (GFB)y;
				result = equivalent(negX.n(), negY.n());
				return result;
			}

			if (x is GFq && y is GFq)
			{
				GFq groupX = (GFq)x;
				GFq groupY = (GFq)y;

				if ((groupX.J()).Length != (groupY.J()).Length)
				{
					result = false;
					return result;
				}

				for (int k = 0; k < groupX.J().Length; k++)
				{
					if (!equivalent(groupX.J()[k], groupY.J()[k]))
					{
						result = false;
						return result;
					}
				}

				result = true;
				return result;
			}

			result = false;

			return result;
		}

		/// <summary>
		/// Copies y under a fresh name from X. GFE and GFF are rebuilt with that name and a true
		/// flag, and the GFE keeps its X() value and takes its arguments through oN(). Any other
		/// kind is returned as y.oN() without renaming.
		/// </summary>
		private static GOT optimizedFreshMatching(GOT y)
		{
			var freshName = X("HPC0123456789");
			GOT result;

			if (y is GFE)
			{
				result = new GFE(y.i(), freshName, (GOn<GOF>)(((GFE)y).J()).oN(), true, ((GFE)y).X());
			}
			else if (y is GFF)
			{
				result = new GFF(y.Pb(), y.i(), freshName, y.Pf(), true);
			}
			else
			{
				result = (GOT)y.oN();
			}

			return result;
		}

		/// <summary>
		/// Records one projected item, expSel. For a GFE whose table p resolves, a table failing
		/// Lt() marks the item matched, which keeps it out of all. When LN() holds and corCheck is
		/// given, the item is rewritten as a call named by corCheck's image of Lo() over a fresh
		/// GFF on qOne. Returns false only when p finds no table, when corCheck is given for a
		/// matched item, or when corCheck lacks the key. In those cases nothing is added to any
		/// list.
		/// </summary>
		internal static bool emitCorrelation(SqlConversionPipeline pipeline
												, GOT expSel
												, bool skipFlag
												, dna<string, string> corCheck
												, GXr qOne
												, GOn<GOT> sE
												, GOn<GOT> all
												, bool starFlag
												, GOn<GOT> repl)
		{
			GOT freshStar = null;
			bool notMatched = true;

			if (expSel is GFE)
			{
				GFE impSel = (GFE)expSel;
				IStandardizedTable tab = p(impSel, pipeline);
				if (tab == null)
				{
					return false;
				}

				if (!tab.Lt())
				{
					notMatched = false;
				}

				if (tab.LN())
				{
					bool replFlag = skipFlag;

					if (corCheck != null)
					{
						if (!notMatched)
						{
							return false;
						}

						// corCheck is looked up with the upper-cased Lo(), so its keys must be
						// stored in upper case to match.
						var image = tab.Lo().ToUpper();
						if (!corCheck.ContainsKey(image))
						{
							return false;
						}

						image = corCheck.l(image);

						var freshName = X("HPC0123456789");
						var fresh = new GFF(qOne, impSel.W(), freshName, null, false);
						GOn<GOF> args = new GOn<GOF>();
						args.Add(fresh);

						freshStar = new GFE(image, impSel.W(), args);
						// A rewrite always emits freshStar, because skipFlag is cleared here even
						// when the caller asked to skip.
						replFlag = true;
						skipFlag = false;
					}

					if (replFlag && repl != null)
					{
						repl.Add(impSel);
					}
				}
			}

			if (notMatched && all != null)
			{
				all.Add(expSel);
			}

			// Without a rewrite, a "*" item becomes a GXm over qOne. Any other item becomes a GFF
			// over qOne named by its W(), unless starFlag is set, in which case nothing is added
			// to sE.
			if (!skipFlag)
			{
				if (freshStar == null)
				{
					freshStar = BasicSQLUtils.equals(expSel.W(), "*") ? ((GOT)new GXm(qOne))
							: (starFlag ? null : ((GOT)new GFF(qOne, expSel.W())));
				}

				if (freshStar != null)
				{
					sE.Add(freshStar);
				}
			}

			return true;
		}

		/// <summary>
		/// Calls emitCorrelation for every item of match in order and stops at the first false. The
		/// first pass only sets starFlag, so the flag also applies to items that come before the
		/// star. Items found in UnsupportedCorrelations, compared by reference, still reach sE but
		/// are not added to all.
		/// </summary>
		protected static bool emitAll(SqlConversionPipeline pipeline
								, GOn<GOT> match
								, GXr qOne
								, GOn<GOT> sE
								, GOn<GOT> all
								, dna<string, string> corMatch
								, GOn<GOT> repl
								)
		{
			Gnn<object> attsToSkip = pipeline.p(GzX.UnsupportedCorrelations);
			bool starFlag = false;

			GOE<GOT> it = match.T();
			try
			{
				while (it.MoveNext())
				{
					var expSel = it.get_Current();
					if (BasicSQLUtils.equals(expSel.i(), "*"))
					{
						starFlag = true;
						break;
					}
				}
			}
			finally
			{
				if (it != null)
				{
					it.Dispose();
				}
			}

			it = match.T();
			try
			{
				while (it.MoveNext())
				{
					var expSel = it.get_Current();
					bool notSkipped = true;

					if (attsToSkip != null)
					{
						BdT<object> it1 = attsToSkip.q();
						try
						{
							while (it1.MoveNext())
							{
								var att = it1.get_Current();

								if (att == (object)expSel)
								{
									notSkipped = false;
									break;
								}
							}
						}
						finally
						{
							if (it1 != null)
							{
								it1.Dispose();
							}
						}
					}

					var ok = emitCorrelation(pipeline, expSel, false, corMatch, qOne, sE, notSkipped ? all : null, starFlag, repl);
					if (!ok)
					{
						return false;
					}
				}
			}
			finally
			{
				if (it != null)
				{
					it.Dispose();
				}
			}

			return true;
		}

		/// <summary>
		/// Returns a map from entries of SG to GFF nodes named by their images. Entries left
		/// without an image are missing from the map.
		/// </summary>
		protected static dna<GOT, GOT> mapToImages(SqlConversionPipeline pipeline
													, GOn<GOT> SG
													, GXr qOne
													, GOn<GOT> hE
													, GOn<GOT> all
													, dna<string, string> corMatch
													, GOn<GOT> repl)
		{
			bool starFlag = false;

			GOE<GOT> it = all.T();
			try
			{
				while (it.MoveNext())
				{
					var expSel = it.get_Current();
					if (BasicSQLUtils.equals(expSel.i(), "*"))
					{
						starFlag = true;
						break;
					}
				}
			}
			finally
			{
				if (it != null)
				{
					it.Dispose();
				}
			}

			//
			// Compute path lengths
			//
			int[] len = new int[SG.B()];

			// len[m] holds one plus the index of an earlier equivalent entry, or 0 if there is
			// none, and the last equivalent k wins. Example: if entries 0, 1 and 2 are equivalent,
			// k=0 sets len[2]=1 and then k=1 sets len[2]=2.
			for (int k = 0; k < SG.B(); k++)
			{
				for (int m = (k + 1); m < SG.B(); m++)
				{
					if (equivalent(SG.c(k), SG.c(m)))
					{
						len[m] = (k + 1);
					}
				}
			}

			//
			// Compute transitive closure of images
			//
			string[] images = new string[SG.B()];
			for (int m = 0; m < SG.B(); m++)
			{
				GOT curSel = SG.c(m);

				// The entry reuses the image of its earlier equivalent, which is already filled
				// because len[m]-1 is less than m.
				if (len[m] > 0)
				{
					images[m] = images[len[m] - 1];
				}
				else
				{
					GOT sub = transitiveMatch(curSel, all);
					string freshImage;

					if (sub == null)
					{
						// When all holds a star, an unmatched entry that is not a function gets no
						// image, while functions still get a fresh projection.
						if (starFlag && !(curSel is GFE))
						{
							freshImage = null;
						}
						else
						{
							var freshProj = optimizedFreshMatching(curSel);
							freshImage = freshProj.W();
							// skipFlag true keeps the fresh projection out of hE unless a
							// correlation rewrite applies. When it is rejected, no image is mapped.
							if (!emitCorrelation(pipeline, freshProj, true, corMatch, qOne, hE, all, starFlag, repl))
							{
								freshImage = null;
							}
						}
					}
					else
					{
						// A match in all supplies its W() as the image name.
						freshImage = sub.W();
					}

					images[m] = freshImage;
				}
			}

			var corCorr = new dna<GOT, GOT>();

			for (int m = 0; m < SG.B(); m++)
			{
				string imAsString = images[m];
				if (imAsString == null)
				{
					continue;
				}

				var y = SG.c(m);
				// The image string is passed as both the second and third GFF arguments, with null
				// table arguments and a false flag.
				corCorr.H(y, new GFF(null, imAsString, imAsString, null, false));
			}

			return corCorr;
		}
	}
}
