/*
 * Holds two strings fixed at construction and a list of dJu items that starts empty.
 */
namespace galdavo {
	internal sealed class dcK {
		public readonly bOy<dJu> F;

		public readonly string a;

		public readonly string H;

		public dcK(string first, string second) {
			this.a = first;
			H = second;
			F = new bOy<dJu>();
		}
	}
}
