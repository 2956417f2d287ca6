/*
 * Declares an empty base class that PaD, Par, Pat, Pav and Pax all derive from.
 */
using MelmeTro;





namespace reo150g {
	internal class Pas  {

	}
}
