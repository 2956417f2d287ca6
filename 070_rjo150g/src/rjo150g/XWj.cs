/*
 * Dc returns an info block that declares one required input, connectionid. xe reads that input
 * from the context and passes it to Xvy.s.
 */
namespace rjo150g {
	internal class XWj : Bl {
	    
	    public string Dc() {
            string info = "<rsb:info desc='Close the alive http connections.'>" +
            "<input name='connectionid' desc='The connection id.' required='true' />" +
            "</rsb:info>";
			return info;
		}

		public void xe(XHy context) {
			Xvy.s(context.iA("connectionid"));
		}
	}
}
