using System;


namespace QueryRewriting
{
	/// <summary>
	/// This takes a System.Attribute and returns an Attribute, which may be a different instance.
	/// </summary>
	internal interface IAttributeFilter
	{
		Attribute FilterAttribute(Attribute attribute);
	}
}
