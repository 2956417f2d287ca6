/*
 * Single-method contract that returns a System.Type for a name string.
 */
using System;

namespace eeo160j
{
	internal interface SSl
	{
		Type yh(string name);
	}
}
