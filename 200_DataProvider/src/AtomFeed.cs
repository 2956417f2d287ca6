/*
 * Holds one ElementDefinition created in the constructor and given x("feed"); Clone uses
 * MemberwiseClone, so copies share that element.
 */
using System;

namespace DataProvider
{
	internal sealed class AtomFeed : BaseComponent
	{
		private ElementDefinition feedElement = null;
		
		public bool Modified = false;
		
		public AtomFeed()
		{
			feedElement = new ElementDefinition();
			feedElement.x("feed");
		}
		
		public ElementDefinition GetFeed()
		{
			return feedElement;
		}
		
		public override System.Object Clone()
		{
			System.Object tmpFeed = this.MemberwiseClone();
			return tmpFeed;
		}
	}
}
