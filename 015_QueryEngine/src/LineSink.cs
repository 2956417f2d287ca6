/*
 * Adds EmitLine, which hands a line to the base B and then calls C.
 */
namespace QueryEngine {
	internal class LineSink :LineSinkBase {
		public LineSink() :this((LineTarget)null) {
		}

		public LineSink(LineTarget target) :base(target) {
		}

		public void EmitLine(string line) {
			B(line);
			C();
		}

	}

}
