/*
 * A line list for payroll earnings; each added line string is parsed into a new Earnings object
 * and appended to the base Lines collection.
 */
namespace QbXmlRequests{
	sealed internal class EarningsList:LineContainer{
		
		internal EarningsList(object j, string y, string z, string aa, string ab, int ac, int ad, int ae):base(j, y, z, aa, ab, ac, ad, ae){}
		
		public override void AddLine(string j){
	 base.Lines.Add(new Earnings(j));
}
	}
}
