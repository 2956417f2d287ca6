/*
 * Sets bct to CEY.Select, then calls Ey on a CoI query's o() or else on a non-null Wn(); each Ey
 * call first hands the table to listener.CO with a null first argument.
 */
namespace ljo230d
{
 internal sealed class CaD:JD {
  private Bl listener;
  public CaD(Bl target):
  base(){
   listener=target;
  }
  public void P(CQS query) {
   bct=CEY.Select;
   if (query is CoI) {
    CoI select;
    select=(CoI)query;
    this.Ey<Col>(select.o());
   } else if (query.Wn()!=null) {
    Ey(query.Wn());
   }
  }
  protected override Col Ey(Col table) {
   Col result;
   listener.CO(null,table);
   result=base.Ey(table);
   return result;
  }
 }
}
