/*
 * Reads Timeout as seconds with -1 as the Jve.eD default, throws JQQ unless it is above zero, then
 * passes Jve.T the value times 1000, so 5 becomes 5000.
 */
namespace dvo220Y {
	internal class Yge : JZZ {
		public string Cq() {
			string description = "";

			return description;
		}
		public void CC(goQ c) {
			int timeout = Jve.eD(c.av("Timeout"), -1);
			bool flag = timeout > 0;

			if(!flag) {
				throw new JQQ("Sleep requires an integer timeout above zero");
			}

			Jve.T(this, timeout * 1000);
		}
	}
}
