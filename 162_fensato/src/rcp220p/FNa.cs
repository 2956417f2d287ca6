/*
 * Builds the query text that reads a flattened object from its parent table, and records how each
 * requested column maps into the fetched rows. Plain columns become selected fields with direct
 * mappings. The first column of the flattened object adds the object's own field once and sets the
 * dynamic index, and later ones reuse that position with a path chosen by the object's kind.
 * Conditions are handed to FNb to build the filter. Callers set the parsed query and settings
 * through FNc before calling ad, then read the text and mapping.
 */
using System;
using rcp220p.System.Data;

namespace rcp220p 
{
	internal sealed class FNa : FNc
	{
		// The object being flattened.
		private readonly FjL target;

		// Service instance.
		private readonly gO service;

		public FNa(gO metadataService, FjL flattenTarget)
		{
			target  = flattenTarget;
			service = metadataService;
		}

		public override void ad()
		{
			WKi query = new WKi(null);
			query.pE(new WKX(null, target.k(), target.aU()));

			WmO generator = FRN.s(o.l, o.E);

			WmV<WmN> selectList = new WmV<WmN>();

			WaS[] columnInfo = service.lj(null, target.k(), target.A());
			US columnMap = new US(columnInfo);
						
			WmV<WmN> expressions = base.R.qO();
			
			int flattenIndex = -1;
			this.O = new ColumnMapping(expressions.m());
			for (int index = 0; index < expressions.m(); index++)
			{
				WmN expression = expressions.W(index); // 表达式
				WmN item = null;
			   
				// "_index" gets the row-counter sentinel with type 9 and adds nothing to the
				// select list.
				if ("_index".Equals(expression.v()))
                {
                    this.O.x(index, ColumnMapping.O, 9);
                    continue;
				}

				WaS column = columnMap.i(expression.v()); // 列信息

				// The column maps to its own position in the select list, which is its count
				// before the add.
				if (column.st())
				{
					item = new WeP(column.pO(FjR.h));
					this.O.x(index, selectList.m(), int.Parse(column.pO(FjR.o)));
					
					selectList.Add(item); // 表达式加入到选择列中
				}
				else 
				{
					if(flattenIndex != -1) 
					{
						if (target.W() == FjS.tgF)
						{
							this.O.y(index, flattenIndex, null, int.Parse(column.pO(FjR.o)));
						
						} else if (target.W() == FjS.tgM)
						{
							this.O.y(index, flattenIndex, expression.v(), int.Parse(column.pO(FjR.o)));
						
						}else if (target.W() == FjS.tgE)
						{

							// For this kind only "key" and "value" get a mapping; any other name
							// leaves the slot null and it reads as unmapped.
							if ("key".Equals(expression.v())) 
							{
								this.O.s(index, flattenIndex, int.Parse(column.pO(FjR.o)));
							}
							else if ("value".Equals(expression.v())) 
							{
								this.O.J(index, flattenIndex, int.Parse(column.pO(FjR.o)));
							}
						}else if (target.W() == FjS.tgX)
						{
							this.O.k(index, flattenIndex, expression.v(), int.Parse(column.pO(FjR.o)));
						}
					} else { // 第一次进入
                        item = new WeP(target.L());
						// The count before the add is the position the object's field will take in
						// the select list.
						flattenIndex = selectList.m();
						this.O.D(flattenIndex);

						if (target.W() == FjS.tgF)
						{
							this.O.y(index, flattenIndex, null, int.Parse(column.pO(FjR.o)));
						
						}else if (target.W() == FjS.tgM)
						{
							this.O.y(index, flattenIndex, expression.v(), int.Parse(column.pO(FjR.o)));
						
						}else if (target.W() == FjS.tgE)
						{
							if ("key".Equals(expression.v()))
							{
								this.O.s(index, flattenIndex, int.Parse(column.pO(FjR.o)));
							}
							else if ("value".Equals(expression.v())) 
							{
								this.O.J(index, flattenIndex, int.Parse(column.pO(FjR.o)));
							}
						}else if (target.W() == FjS.tgX)
						{
							this.O.k(index, flattenIndex, expression.v(), int.Parse(column.pO(FjR.o)));
						}
						
						selectList.Add(item);
					}
				}
			} 

			// If no column was flattened/projected, then include the flattened column as an expression.
			if (flattenIndex == -1)
			{
				selectList.Add(new WeP(target.L()));
				this.O.D(selectList.m() - 1);
			}

			query.pl(selectList);
			
			// A filter is added only when the parsed query has a condition.
			if(base.R.qU() != null) {
				FNb filterBuilder = new FNb(columnInfo);
			    base.R.qU().gZ(filterBuilder);
			    query.pY(filterBuilder.aZ());
			}

			f.e(0);
			f.BK(generator.Ln(query));
		}
	}
}
