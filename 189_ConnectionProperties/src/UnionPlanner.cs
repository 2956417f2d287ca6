/*
 * Supplies two planner values by casting the plan's statement to UgN. dE yields its NativeCommand
 * p() and dc its l(), the same pair that UnionQueryAnalyzer.IT writes into the session.
 */
using cNU;
using cQU;
using cfv;
using cLZ;
using cLr;
using UCR;
using UHg;
using UHR;
using UIk;
namespace ConnectionProperties
{
	internal class UnionPlanner : UwB
	{
		public UnionPlanner(IBinder binder, IContextFactory factory, IDocumentSession documentSession) : base(binder, factory, documentSession)
		{
		}
		protected override int dE(UKz<IBinder> plan)
		{
			UgN statement = (UgN)plan.r();
			int value = ((NativeCommand)statement).p();
			return value;
		}
		protected override int dc(UKz<IBinder> plan)
		{
			UgN statement = (UgN)plan.r();
			int value = statement.l();
			return value;
		}
	}
}
