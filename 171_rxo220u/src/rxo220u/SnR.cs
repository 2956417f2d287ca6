/*
 * Declares SnR as an SVG subclass with no members of its own.
 */
using CIHt;

namespace rxo220u {

	internal class SnR:SVG { 

	}

}
