/*
 * Static holder whose GetDescriptor returns one shared TDN descriptor field.
 */
namespace dbo200c {
	
	internal static class TAZ {
		
		public static TDN GetDescriptor() {
			return descriptor;
		}
		
		private static TDN descriptor;
		
	}
}
