/*
 * Holds j, E, W and g, all set by the four-argument constructor, plus y, which only K sets.
 */
using System;



using MelmeTro;





namespace reo150g {
    internal sealed class PaN  {

	public String j;

	public long E;

	public String W, g;

	public String y;

		// Constructors

		public PaN() {}

		internal PaN(String jValue, long eValue, String wValue, String gValue) {j=jValue;E=eValue;W=wValue;g=gValue;}



		// Methods

		internal void K(String yValue) {

			y=yValue;

		}

	}
}
