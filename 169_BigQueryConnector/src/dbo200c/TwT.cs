/*
 * Static holder whose GetDescriptor hands Twk, TwB, TwD and TwP their shared descriptor.
 */
namespace dbo200c {
	
	internal static class TwT {
		
		public static TDN GetDescriptor() {
			return descriptor;
		}
		
		private static TDN descriptor;
		
	}
}
