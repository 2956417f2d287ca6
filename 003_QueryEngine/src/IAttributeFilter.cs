/*
 * Contract that maps a given Attribute to the Attribute to use in its place.
 */
using System;
using System.Windows.Forms;
using System.Management;
using nsoftware.Sys.Internal.Public;

namespace QueryEngine
{
	internal interface IAttributeFilter
	{
		Attribute ReplaceAttribute(Attribute attribute);
	}
}
