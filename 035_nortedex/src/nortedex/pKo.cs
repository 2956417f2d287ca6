/*
 * Declares an empty internal class with no members or explicit base type.
 */
using MelmeTro;
using MelmeTro.Core;
namespace nortedex {
	internal class pKo {
	}
}
