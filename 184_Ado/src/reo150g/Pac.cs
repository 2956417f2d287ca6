/*
 * Holds two strings, X and y, which stay empty unless the constructor sets them.
 */
using System;



using MelmeTro;





namespace reo150g {
    internal sealed class Pac  {

public String X = "", y = "";

		// Constructors

		internal Pac() {}

		internal Pac(String xValue, String yValue){X=xValue;y=yValue;}

	}
}
