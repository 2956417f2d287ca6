/*
 * Each subclass turns the iWa planner it is given into a Jll, and T picks which subclass to create
 * from the planner's current level, d(). U builds that Jll through the abstract aD on the first
 * call and caches it, so changes to the planner after that call are not reflected. H hands out
 * names made from a prefix and a counter shared by the whole class.
 */
using System.Data.Common;


using evdefen.solrolin;

using System.Security;


namespace cl220T {
	internal abstract class iWC {
		private iWa owner;
		public iWC(iWa owner) {
			this.owner = owner;
		}
 		private Jll table = null;
 		/// <summary>
 		/// The table is built once and reused; a null return from aD is not cached, so aD would run
 		/// again on the next call.
 		/// </summary>
 		public Jll U() {
 			if(this.table == null) {
 				this.table = this.BuildTable();
 			}
 			Jll result = this.table;
 			return result;
 		}
 		private Jll BuildTable() {
 			Jll result = this.aD(this.owner);
 			return result;
 		}
 		protected abstract Jll aD(iWa planner);
 		public virtual bool qC() {
 			bool result = true;
 			return result;
 		}
 		/// <summary>
 		/// Each listed level maps to one subclass, and every other level, such as Unknown, gets
 		/// iWg.
 		/// </summary>
 		public static iWC T(iWa planner) {
 			switch(planner.d()) {
 				case Jni.SearchTerm:
 				{
 					return new iWb(planner);
 				}
 				case Jni.CleanAfterTablesRefFilter:
 				{
 					return new iWm(planner);
 				}
 				case Jni.FilterOnOrTerm:
 				{
 					return new iWu(planner);
 				}
 				case Jni.JoinOnAndTerm:
 				{
 					return new iWW(planner);
 				}
 				case Jni.SelectFunctionsTerm:
 				{
 					return new iWX(planner);
 				}
 				case Jni.LimitTerm:
 				{
 					return new iWr(planner);
 				}
 				case Jni.HavingConditionTerm:
 				{
 					return new iWl(planner);
 				}
 				case Jni.OrderByTerm:
 				{
 					return new iWO(planner);
 				}
 				case Jni.GroupByTerm:
 				{
 					return new iWS(planner);
 				}
 				case Jni.SelectColumnsTerm:
 				{
 					return new iWY(planner);
 				}
 				case Jni.SelectClauseDistinct:
 				{
 					return new iWQ(planner);
 				}
 				default:
 				{
 					return new iWg(planner);
 				}
 			}
 		}
 		private static int nextId = 1000;
 		/// <summary>
 		/// The counter is static and starts at 1000, so the first call with prefix "t" gives
 		/// "t1000" and the next gives "t1001".
 		/// </summary>
 		public static string H(string prefix) {
 			string result = prefix + iWC.nextId++;
 			return result;
 		}
 	}
}
