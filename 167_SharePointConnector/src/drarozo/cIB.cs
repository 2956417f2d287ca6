/*
 * Holds a single static method, T, whose result is always false.
 */
using System.Diagnostics.CodeAnalysis;
using System.Reflection.Emit;
namespace drarozo {
	internal static class cIB { 
		public static bool T() { 
			return false; 
		} 
	}
}
