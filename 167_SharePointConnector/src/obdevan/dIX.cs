/*
 * A condition rewriter built with one column and one value. An IN comparison whose left side names
 * that column becomes an Equal comparison against the stored value, and every other condition goes
 * to the base gs. dId uses it to turn one IN query into one query per value.
 */
namespace obdevan
{
	internal sealed class dIX : TI	{
		private gIs column;
		
		
		private gIe value;
		
		
		internal dIX(gIs column, gIe value) : base(){
			this.column = column;
			this.value = value;
		}
		
		protected override gIW gs(gIW condition){
			if(condition is gIm){
				gIm comparison = (gIm)condition;
				if(comparison.a() is gYL && comparison.Q() == gsZ.In && comparison.d() is gYX){
					gYL reference = (gYL)comparison.a();
					if(Lc.Mx(reference.O(), this.column.O())){
						if(comparison.d() is gYX){
							return new gIm(comparison.a(), gsZ.Equal, comparison.S(), this.value, comparison.b());
						}
					}
				}
			}
			return base.gs(condition);
		}
	}
}
