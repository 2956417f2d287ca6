/*
 * Script exception that locates the failing element. The location is the resolver's cgj path
 * through PathUtil.X and a line computed as the node's Index minus Resolver.cgh. It is kept in the
 * source fields, and the item is kept too.
 */
using System;

namespace cos160P {
internal class MelmeTroScriptException : MelmeTroException
{
	internal XmlNode SourceItem;
	internal String SourceFile = "";
	internal int SourceLine = 0;
	
	/// <summary>
	/// Describes the position of the element in its script
	/// </summary>
	private static String FormatLocation( XmlNode node)
	{
		String location = "";
		// The details text is only this location, not the usual "code -- message" form. It is
		// empty when the node or path is missing.
		if (node != null && node.Resolver.cgj != null)
		{
			location = "\n File: " + PathUtil.X(node.Resolver.cgj) + "\n Line: " + (node.Index - node.Resolver.cgh);
		} 

		return location;
	}

	internal MelmeTroScriptException( String code,  String message,  XmlNode node)
		 : base (code, message, MelmeTroScriptException.FormatLocation(node))
	{
		if (node != null && node.Resolver != null)
		{
			this.SourceFile = PathUtil.X(node.Resolver.cgj);
			this.SourceLine = node.Index - node.Resolver.cgh;
		} 

		this.SourceItem = node;
	}
}
}
