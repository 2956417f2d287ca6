/*
 * Maps a System.Attribute to an Attribute returned in its place.
 */
using System;

namespace DataProvider
{
	internal interface IAttributeFilter
	{
		Attribute Filter(Attribute attribute);
	}
}
