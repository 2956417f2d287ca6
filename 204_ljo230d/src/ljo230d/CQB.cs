/*
 * Checks that each column reference in a CoI statement resolves against the statement's sources,
 * and throws "Unknown column" when it does not. Only the kC(CQS) overload does any work. It clears
 * the shared columns list and lets each source column from o() accept both CHu checkers, which
 * were built over that same list. It then walks the select items, Wb(), XX(), g() and Xl() in that
 * order, recursing down to each Ctt reference, which CheckColumn checks against columns.
 */
namespace ljo230d
{
	internal sealed class CQB : CED
	{
		private readonly CHu qualifiedChecker;

		private readonly CHu unqualifiedChecker;

		/// <summary>
		/// Both checkers receive this list in the constructor. It is cleared at the start of each
		/// kC(CQS) call, before the source columns are visited.
		/// </summary>
		private readonly CQa<Col> columns = new CQa<Col>();

		private sealed class QualifiedSourceResolver : Hr
		{
			/// <summary>
			/// When b is eg(), this climbs N() parents while they stay eg(). The first ey() parent
			/// gives new Col(parent.B(), b.J()). Otherwise the column is rebuilt from its own B()
			/// and J().
			/// </summary>
			public Col CM(Col b, CHI c)
			{
				if (b.eg())
				{
					Col parent = b.N();
					while (parent != null)
					{
						if (parent.ey())
						{
							return new Col(parent.B(), b.J());
						}

						if (!parent.eg())
						{
							break;
						}

						parent = parent.N();
					}
				}

				Col result = new Col(b.B(), b.J());
				return result;
			}

			/// <summary>
			/// Explicit is always true. Default is true only if an ey() parent is reached; the
			/// climb stops at the first parent that is not eg() or is eo(). Every other case gives
			/// false.
			/// </summary>
			public bool Ch(Col b, CHI c)
			{
				bool result;
				if (CHI.Explicit == c)
				{
					result = true;
					return result;
				}

				if (CHI.Default == c)
				{
					Col parent = b.N();
					while (null != parent)
					{
						if (parent.ey())
						{
							result = true;
							return result;
						}

						if (!parent.eg() || parent.eo())
						{
							break;
						}

						parent = parent.N();
					}
				}

				result = false;
				return result;
			}

			public bool CS(Col b, CHI c)
			{
				bool result;
				if (CHI.Default == c)
				{
					result = true;
				}
				else
				{
					result = false;
				}

				return result;
			}
		}

		private sealed class UnqualifiedSourceResolver : Hr
		{
			/// <summary>
			/// Drops both leading parts and keeps only U() and J().
			/// </summary>
			public Col CM(Col b, CHI c)
			{
				Col result = new Col(null, null, b.U(), b.J());
				return result;
			}

			public bool Ch(Col b, CHI c)
			{
				// Only the Derived, Function and Aggregate kinds pass.
				bool result = CHI.Derived == c || CHI.Function == c || CHI.Aggregate == c;
				return result;
			}

			public bool CS(Col b, CHI c)
			{
				bool result;
				if (c == CHI.Default)
				{
					result = true;
				}
				else
				{
					result = false;
				}

				return result;
			}
		}

		/// <summary>
		/// qy returns 0 when vE.pb accepts the stored table name against the column's J(), and -1
		/// for null or any other item. T must be Col at run time, because the value is cast through
		/// object.
		/// </summary>
		private sealed class TableFilter<T> : CmN<T> where T : CEr
		{
			private readonly string tableName;

			public TableFilter(string b)
			{
				tableName = b;
			}

			public int qy(T b)
			{
				int result;
				if (null == b)
				{
					result = -1;
					return result;
				}

				if (vE.pb(tableName, ((Col) (object) b).J()))
				{
					result = 0;
					return result;
				}

				result = -1;
				return result;
			}
		}

		/// <summary>
		/// Returns 0 when vE.pb matches the item's N(), and also for any CoW item whatever its
		/// name. Null and other items give -1.
		/// </summary>
		private sealed class NameFilter<T> : CmN<T> where T : CQx
		{
			private readonly string name;

			public NameFilter(string b)
			{
				name = b;
			}

			public int qy(T b)
			{
				int result;
				if (null == b)
				{
					result = -1;
					return result;
				}

				if (vE.pb(name, b.N()))
				{
					result = 0;
					return result;
				}

				if (b is CoW)
				{
					result = 0;
					return result;
				}

				result = -1;
				return result;
			}
		}

		public CQB()
		{
			qualifiedChecker = new CHu(columns, new CQB.QualifiedSourceResolver());
			unqualifiedChecker = new CHu(columns, new CQB.UnqualifiedSourceResolver());
		}

		public void kC(Col b)
		{
		}

		/// <summary>
		/// Any statement that is not a CoI is ignored. An exception from either checker is wrapped
		/// in Fa, so the first failing column stops the whole pass.
		/// </summary>
		public void kC(CQS b)
		{
			if (!(b is CoI))
			{
				return;
			}

			CoI coI = (CoI) b;
			CQa<Col> cQa = coI.o();
			columns.Clear();
			CQE<Col> cQE = cQa.K();
			try
			{
				while (cQE.MoveNext())
				{
					Col current = cQE.Current;
					try
					{
						current.kp(qualifiedChecker);
						current.kp(unqualifiedChecker);
					}
					catch (System.Exception ex)
					{
						throw new Fa("SqlColumnSourceChecker", vE.nc(ex));
					}
				}
			}
			finally
			{
				if (cQE != null)
				{
					((System.IDisposable) cQE).Dispose();
				}
			}

			CQE<CQx> cQE2 = coI.WD().K();
			try
			{
				while (cQE2.MoveNext())
				{
					CQx current2 = cQE2.Current;
					// The statement's own select list WD() is passed along, but CheckColumn
					// consults it only for OrderBy.
					this.CheckItem(current2, CEY.Select, coI.WD());
				}
			}
			finally
			{
				if (cQE2 != null)
				{
					((System.IDisposable) cQE2).Dispose();
				}
			}

			if (coI.Wb() != null)
			{
				this.CheckExpression(coI.Wb(), CEY.Where, coI.WD());
			}

			if (coI.XX() != null)
			{
				CQE<CQt> cQE3 = coI.XX().K();
				try
				{
					while (cQE3.MoveNext())
					{
						CQt current3 = cQE3.Current;
						// Group entries that are not CQx are skipped.
						if (current3 is CQx)
						{
							this.CheckItem((CQx) current3, CEY.GroupBy, coI.WD());
						}
					}
				}
				finally
				{
					if (cQE3 != null)
					{
						((System.IDisposable) cQE3).Dispose();
					}
				}
			}

			if (coI.g() != null)
			{
				// g() uses the Where context too, so the OrderBy alias fallback never applies to
				// it.
				this.CheckExpression(coI.g(), CEY.Where, coI.WD());
			}

			if (coI.Xl() != null)
			{
				CQE<Cxt> cQE4 = coI.Xl().K();
				try
				{
					while (cQE4.MoveNext())
					{
						Cxt current4 = cQE4.Current;
						if (current4.r() is CQx)
						{
							this.CheckItem((CQx) current4.r(), CEY.OrderBy, coI.WD());
						}
					}
				}
				finally
				{
					if (cQE4 != null)
					{
						((System.IDisposable) cQE4).Dispose();
					}
				}
			}
		}

		/// <summary>
		/// For a CtE item each U() expression is checked. A CoW item is accepted, a Ctt item goes
		/// to CheckColumn, and any other item is left unchecked.
		/// </summary>
		private void CheckItem(CQx b, CEY c, CQa<CQx> d)
		{
			if (!(b is CtE))
			{
				if (b is CoW)
				{
					return;
				}

				if (!(b is Ctt))
				{
					return;
				}

				this.CheckColumn((Ctt) b, c, d);
				return;
			}
			else
			{
				CQE<CQt> cQE = ((CtE) b).U().K();
				try
				{
					while (cQE.MoveNext())
					{
						CQt current = cQE.Current;
						this.CheckExpression(current, c, d);
					}
				}
				finally
				{
					if (cQE != null)
					{
						((System.IDisposable) cQE).Dispose();
					}
				}

				return;
			}
		}

		/// <summary>
		/// Descends CtN through L() and r(), Ctu through P() and K(), and CxE through e() and r().
		/// Any other node type is left unchecked and cannot raise an error here.
		/// </summary>
		private void CheckExpression(CQt b, CEY c, CQa<CQx> d)
		{
			if (b is CQx)
			{
				this.CheckItem((CQx) b, c, d);
				return;
			}

			if (b is CQz)
			{
				if (!(b is CtN))
				{
					if (!(b is Ctu))
					{
						return;
					}

					this.CheckExpression(((Ctu) b).P(), c, d);
					this.CheckExpression(((Ctu) b).K(), c, d);
				}
				else
				{
					this.CheckExpression(((CtN) b).L(), c, d);
					this.CheckExpression(((CtN) b).r(), c, d);
				}
			}
			else
			{
				if (!(b is CxE))
				{
					return;
				}

				CxE cxE = (CxE) b;
				this.CheckExpression(cxE.e(), c, d);
				this.CheckExpression(cxE.r(), c, d);
			}
		}

		/// <summary>
		/// Returns quietly or throws. If any known column is el(), every reference passes. A
		/// qualified reference narrows the candidates with TableFilter on the qualifier's J().
		/// Among the candidates, an eJ() column accepts the reference. So does an ey() column whose
		/// source select list WD() holds a name match or a CoW item.
		/// </summary>
		private void CheckColumn(Ctt b, CEY c, CQa<CQx> d)
		{
			CQa<Col> cQa = new CQa<Col>();
			CQE<Col> cQE = this.columns.K();
			try
			{
				while (cQE.MoveNext())
				{
					Col current = cQE.Current;
					if (current.el())
					{
						return;
					}
				}
			}
			finally
			{
				if (cQE != null)
				{
					((System.IDisposable) cQE).Dispose();
				}
			}

			if (b.Xf() != null)
			{
				CoQ.P<Col>(this.columns, cQa, new CQB.TableFilter<Col>(b.Xf().J()));
			}
			else
			{
				cQa = this.columns;
			}

			CQa<CQx> cQa2 = new CQa<CQx>();
			CQE<Col> cQE2 = cQa.K();
			try
			{
				while (cQE2.MoveNext())
				{
					Col current2 = cQE2.Current;
					if (current2.eJ())
					{
						return;
					}

					if (current2.ey())
					{
						CoQ.P<CQx>(current2.B().WD(), cQa2, new CQB.NameFilter<CQx>(b.L()));
						if (cQa2.B() > 0)
						{
							return;
						}
					}
				}
			}
			finally
			{
				if (cQE2 != null)
				{
					((System.IDisposable) cQE2).Dispose();
				}
			}

			// Unqualified OrderBy references may also match the statement's select list. For
			// example, an L() equal to some select item's N() passes even when no source has that
			// column.
			if (c == CEY.OrderBy && b.Xf() == null)
			{
				CoQ.P<CQx>(d, cQa2, new CQB.NameFilter<CQx>(b.L()));
				if (cQa2.B() > 0)
				{
					return;
				}
			}

			throw CWK.P(null,
				"Unknown column '{0}'.",
				new object[]
				{
					b.N()
				});
		}

		public void kC(CQx b)
		{
		}

		public void kC(CQz b)
		{
		}

		public void kC(CQW b)
		{
		}
	}
}
