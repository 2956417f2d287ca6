/*
 * Obsolete subclass of wKB that only passes its hmv argument on as an hmn.
 */
using System;
namespace fu230w
{
	[System.Obsolete]
	internal class wKf : wKB  {
	
		[System.Obsolete]
		public wKf(){} 
		
		[System.Obsolete]
		public wKf(hmv b) : base((hmn)b) { 	
			
		} 

	} 
}
