/*
 * Calls Og on the context's "connection" entry, cast to JhP, only when that entry is not null.
 */
namespace dvo220Y {
	internal class YgY : JZZ {
		public string Cq() {
			string description = "";

			return description;
		}
		public void CC(goQ c) {
			JhP connection = (JhP) c.aD("connection");
			bool flag = connection == null;

			if(!flag) {
				connection.Og();
			}
		}
	}
}
