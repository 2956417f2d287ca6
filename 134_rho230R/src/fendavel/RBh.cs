/*
 * Empty class; RBf registers it for the test-connection operation.
 */
namespace fendavel {
internal class RBh {
	public RBh(){
	}
}
}
