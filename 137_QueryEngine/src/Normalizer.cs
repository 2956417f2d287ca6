/*
 * Builds and runs the normalization pipeline for a query tree. Normalize rebuilds the step list on
 * every call from the flags of the ColumnFilter2 given at construction, then calls each step's Run
 * in the order the flags are checked, so the order of checks in mSetUpSteps is the order in which
 * rewrites happen. Every step shares the same options and exception list, and the list is never
 * cleared here, so errors accumulate across calls. When ust.e is set, the tree is printed before
 * the first step and after each step, together with that step's kind.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace QueryEngine
{
	internal sealed class Normalizer
	{
		#region Privates
		/// <summary>
		/// Consulted by mSetUpSteps on every Normalize call to choose which steps run.
		/// </summary>
		private readonly ColumnFilter2 mObjectModel;
		/// <summary>
		/// Passed to every step and never cleared here, so callers read all recorded failures from
		/// it after Normalize returns.
		/// </summary>
		private readonly IList<Exception> mExceptions;
		/// <summary>
		/// Replaced at the start of each Normalize, so every call applies the selected rules once.
		/// </summary>
		private ItemList<NormalizationRule> mSteps = new ItemList<NormalizationRule>();
		/// <summary>
		/// Handed to each step as its options, except FinalizeRule, which is built without them.
		/// </summary>
		private readonly IConnectionSource mCharacterTable;
		#endregion - Privates
		
		public Normalizer(ColumnFilter2 aModel, IConnectionSource aCharacterTable, IList<Exception> aExceptions)
		{
			mObjectModel = aModel;
			mExceptions = aExceptions;
			mCharacterTable = aCharacterTable;
		}
	    
		/// <summary>
		/// Rewrites aTree in place and returns nothing. If a step throws, the loop stops, the
		/// finally block still disposes the enumerator, and the exception leaves Normalize with the
		/// later steps not run.
		/// </summary>
		public void Normalize(DbObject aTree)
		{
			mSteps = new ItemList<NormalizationRule>();
			mSetUpSteps(mObjectModel);
			
			// The full tree text is printed once here and again after every step, so the trace
			// shows the effect of each rewrite in turn.
			if (ust.e)
			{
				Console.Out.WriteLine("***** Entering normalization *****");
				Console.Out.WriteLine(aTree.ToString());
			}
			
			ColumnEnumerator<NormalizationRule> myEnumerator = mSteps.CreateEnumerator();
			try
			{
				while (myEnumerator.MoveNext())
				{
					NormalizationRule myStep = myEnumerator.Current;
					// Run checks CanApply first, so a selected step may still leave the tree
					// untouched.
					myStep.Run(aTree);
					
					if (ust.e)
					{
						Console.Out.WriteLine("*****After <" + myStep.GetKind() + "> *****");
						Console.Out.WriteLine(aTree.ToString());
					}
				}
			}
			finally
			{
				if (myEnumerator != null)
				{
					((IDisposable)myEnumerator).Dispose();
				}
			}
		}	// Normalize
	    
		/// <summary>
		/// Turns each true flag into a step, in a fixed order that is also the execution order. The
		/// first four checks are chained with else-if, so at most one OperandWrap step is added,
		/// and H() takes precedence over L(), Y() and F() when several are true; every later check
		/// is independent of the others.
		/// </summary>
		private void mSetUpSteps(ColumnFilter2 aSchema)
		{
			if (aSchema.H())
			{
				mAddStep(RuleKind.OperandWrapFirst);
			}
			else if (aSchema.L())
			{
				mAddStep(RuleKind.OperandWrapSecond);
			}
			else if (aSchema.Y())
			{
				mAddStep(RuleKind.OperandWrapThird);
			}
			else if (aSchema.F())
			{
				mAddStep(RuleKind.OperandWrapFourth);
			}

			if (aSchema.Hx())
			{
				mAddStep(RuleKind.ArgumentChain);
			}
			if (aSchema.HE())
			{
				mAddStep(RuleKind.Parameter);
			}
			if (aSchema.Hu())
			{
				mAddStep(RuleKind.Call);
			}
			if (aSchema.Hs())
			{
				mAddStep(RuleKind.Reorder);
			}
			if (aSchema.HH())
			{
				mAddStep(RuleKind.SingleArgument);
			}
			if (aSchema.Hv())
			{
				mAddStep(RuleKind.Condition);
			}
			if (aSchema.HF())
			{
				mAddStep(RuleKind.Assignment);
			}
			if (aSchema.Hg())
			{
				mAddStep(RuleKind.Type);
			}
			if (aSchema.Hw())
			{
				mAddStep(RuleKind.Visitor);
			}
			if (aSchema.HO())
			{
				mAddStep(RuleKind.Loop);
			}
			if (aSchema.k())
			{
				mAddStep(RuleKind.Block);
			}
			if (aSchema.Hq())
			{
				mAddStep(RuleKind.ChainedDeclaration);
			}
			if (aSchema.Hk())
			{
				mAddStep(RuleKind.DeclarationChain);
			}
			if (aSchema.HY())
			{
				mAddStep(RuleKind.Declaration);
			}
			if (aSchema.g())
			{
				mAddStep(RuleKind.ChainedWrap);
			}
			if (aSchema.Hw())
			{
				mAddStep(RuleKind.Visitor);
			}
			if (aSchema.Hr())
			{
				mAddStep(RuleKind.Return);
			}
			if (aSchema.HL())
			{
				mAddStep(RuleKind.Scope);
			}
			if (aSchema.Ht())
			{
				mAddStep(RuleKind.ExpressionMarkFirst);
			}
			if (aSchema.Hc())
			{
				mAddStep(RuleKind.ExpressionMarkSecond);
			}
			if (aSchema.HI())
			{
				mAddStep(RuleKind.StatementMarkFirst);
			}
			if (aSchema.HJ())
			{
				mAddStep(RuleKind.StatementMarkSecond);
			}
			if (aSchema.HN())
			{
				mAddStep(RuleKind.Separator);
			}
			if (aSchema.z())
			{
				mAddStep(RuleKind.Index);
			}
			if (aSchema.Ha())
			{
				mAddStep(RuleKind.OperandSplit);
			}
			if (aSchema.d())
			{
				mAddStep(RuleKind.ProgramRewrite);
			}
			if (aSchema.I())
			{
				mAddStep(RuleKind.ProgramRewriteAlt);
			}
			if (aSchema.Hb())
			{
				mAddStep(RuleKind.Literal);
			}
			if (aSchema.HP())
			{
				mAddStep(RuleKind.Guard);
			}
			if (aSchema.O())
			{
				mAddStep(RuleKind.Unwrap);
			}
			if (aSchema.x())
			{
				mAddStep(RuleKind.MemberAccess);
			}
			if (aSchema.Hd())
			{
				mAddStep(RuleKind.TransformFirst);
			}
			if (aSchema.HM())
			{
				mAddStep(RuleKind.TransformSecond);
			}
			if (aSchema.M())
			{
				mAddStep(RuleKind.ChainRewrite);
			}
			// Finalize is added after the transform and ChainRewrite steps, so when they are
			// selected it sees the tree they produced.
			if (aSchema.Hz())
			{
				mAddStep(RuleKind.Finalize);
			}
			if (aSchema.vu())
			{
				mAddStep(RuleKind.Resolve);
			}
			if (aSchema.vH())
			{
				mAddStep(RuleKind.Import);
			}
			if (aSchema.vv())
			{
				mAddStep(RuleKind.SingleChild);
			}
			if (aSchema.vb())
			{
				// The Select kind is served by SelectRewriter, which mAddStep builds like the
				// other steps.
				mAddStep(RuleKind.Select);
			}
			if (aSchema.vr())
			{
				mAddStep(RuleKind.Fallback);
			}
			if (aSchema.vY())
			{
				mAddStep(RuleKind.Cleanup);
			}
		}	// mSetUpSteps

		/// <summary>
		/// Maps a kind to a new step bound to the shared options and exception list. Kinds that
		/// share a class are grouped in one case, and the class reads its kind back to choose its
		/// behaviour; a kind with no case adds nothing.
		/// </summary>
		private void mAddStep(RuleKind aKind)
		{
			switch (aKind)
			{
				case RuleKind.OperandWrapFirst:
				case RuleKind.OperandWrapSecond:
				case RuleKind.OperandWrapThird:
				case RuleKind.OperandWrapFourth:
					mSteps.Add(new OperandWrapRule(aKind, mCharacterTable, mExceptions));
					break;
				case RuleKind.ChainedWrap:
					mSteps.Add(new ChainedWrapRule(aKind, mCharacterTable, mExceptions));
					break;
				case RuleKind.Block:
					mSteps.Add(new BlockRule(mCharacterTable, mExceptions));
					break;
				case RuleKind.ProgramRewrite:
					mSteps.Add(new ProgramRewriteRule(mCharacterTable, mExceptions));
					break;
				case RuleKind.ProgramRewriteAlt:
					mSteps.Add(new ProgramRewriteAltRule(mCharacterTable, mExceptions));
					break;
				case RuleKind.ChainRewrite:
					mSteps.Add(new ChainRewriteRule(mCharacterTable, mExceptions));
					break;
				case RuleKind.Unwrap:
					mSteps.Add(new UnwrapRule(mCharacterTable, mExceptions));
					break;
				case RuleKind.MemberAccess:
					mSteps.Add(new MemberAccessRule(mCharacterTable, mExceptions));
					break;
				case RuleKind.Index:
					mSteps.Add(new IndexRule(mCharacterTable, mExceptions));
					break;
				case RuleKind.Call:
					mSteps.Add(new CallRule(mCharacterTable, mExceptions));
					break;
				case RuleKind.SingleArgument:
					mSteps.Add(new SingleArgumentRule(mCharacterTable, mExceptions));
					break;
				case RuleKind.Condition:
					mSteps.Add(new ConditionRule(mCharacterTable, mExceptions));
					break;
				case RuleKind.Literal:
					mSteps.Add(new LiteralRule(mCharacterTable, mExceptions));
					break;
				case RuleKind.Return:
					mSteps.Add(new ReturnRule(mCharacterTable, mExceptions));
					break;
				case RuleKind.SingleChild:
					mSteps.Add(new SingleChildRule(mCharacterTable, mExceptions));
					break;
				case RuleKind.Declaration:
					mSteps.Add(new DeclarationRule(mCharacterTable, mExceptions));
					break;
				case RuleKind.Assignment:
					mSteps.Add(new AssignmentRule(mCharacterTable, mExceptions));
					break;
				case RuleKind.Scope:
					mSteps.Add(new ScopeRule(mCharacterTable, mExceptions));
					break;
				case RuleKind.Separator:
					mSteps.Add(new SeparatorRule(mCharacterTable, mExceptions));
					break;
				case RuleKind.OperandSplit:
					mSteps.Add(new OperandSplitRule(mCharacterTable, mExceptions));
					break;
				case RuleKind.Type:
					mSteps.Add(new TypeRule(mCharacterTable, mExceptions));
					break;
				case RuleKind.Select:
					mSteps.Add(new SelectRewriter(mCharacterTable, mExceptions));
					break;
				case RuleKind.DeclarationChain:
					mSteps.Add(new DeclarationChainRule(mCharacterTable, mExceptions));
					break;
				case RuleKind.ChainedDeclaration:
					mSteps.Add(new ChainedDeclarationRule(mCharacterTable, mExceptions));
					break;
				case RuleKind.TransformFirst:
					// The two transform kinds share one class and differ only in the override
					// list, mWu.G or mWu.J.
					mSteps.Add(new TransformRule(RuleKind.TransformFirst, mCharacterTable, mExceptions, mWu.G));
					break;
				case RuleKind.TransformSecond:
					mSteps.Add(new TransformRule(RuleKind.TransformSecond, mCharacterTable, mExceptions, mWu.J));
					break;
				case RuleKind.Visitor:
					mSteps.Add(new VisitorRule(mCharacterTable, mExceptions));
					break;
				case RuleKind.Loop:
					mSteps.Add(new LoopRule(mCharacterTable, mExceptions));
					break;
				case RuleKind.Guard:
					mSteps.Add(new GuardRule(mCharacterTable, mExceptions));
					break;
				case RuleKind.Parameter:
					mSteps.Add(new ParameterRule(mCharacterTable, mExceptions));
					break;
				case RuleKind.ArgumentChain:
					mSteps.Add(new ArgumentChainRule(mCharacterTable, mExceptions));
					break;
				case RuleKind.Reorder:
					mSteps.Add(new ReorderRule(mCharacterTable, mExceptions));
					break;
				case RuleKind.ExpressionMarkFirst:
				case RuleKind.ExpressionMarkSecond:
					mSteps.Add(new ExpressionMarkRule(mCharacterTable, mExceptions, aKind));
					break;
				case RuleKind.StatementMarkFirst:
				case RuleKind.StatementMarkSecond:
					mSteps.Add(new StatementMarkRule(mCharacterTable, mExceptions, aKind));
					break;
				case RuleKind.Finalize:
					// The only step constructed without the options.
					mSteps.Add(new FinalizeRule(mExceptions));
					break;
				case RuleKind.Resolve:
					mSteps.Add(new ResolveRule(mCharacterTable, mExceptions));
					break;
				case RuleKind.Import:
					mSteps.Add(new ImportRule(mCharacterTable, mExceptions));
					break;
				case RuleKind.Fallback:
					mSteps.Add(new FallbackRule(mCharacterTable, mExceptions));
					break;
				case RuleKind.Cleanup:
					mSteps.Add(new CleanupRule(mCharacterTable, mExceptions));
					break;
			}
		}	// mAddStep
	}
}
