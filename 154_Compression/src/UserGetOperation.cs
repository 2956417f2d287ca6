/*
 * Runs the user lookup by handing the whole request to ConfigureConnection.
 */
namespace Compression {
    internal class UserGetOperation : GraphUserBase, IRequestPart, IResponseSink {
        public override void Execute(IRequestContext p) {
            this.ConfigureConnection(p);
        }
    }
}
