/*
 * Holds a resource's name, scope, base path and alias, joins base path and name into one path, and
 * checks a string against alias, name and that path.
 */
using System;
using System.Data.Odbc;
using System.Data.Common;
namespace DataProviderSettings {
    internal sealed class ResourceLocator{
		public string Name;
		public string Scope;
		public string BasePath;
		public string Alias;
		public ResourceLocator() { Name="";Scope=""; BasePath="";Alias=""; }
		public ResourceLocator(string name) { Name=name; Scope=""; BasePath=""; Alias=name; }
		public ResourceLocator(string scope,string name,string basePath,string alias) { Name=name;Scope=scope; BasePath=basePath; Alias=alias; }
		/// <summary>
		/// A slash is added only when BasePath is non-empty and lacks a trailing one: "data" and
		/// "x" give "data/x", "data/" gives "data/x", an empty base gives "x".
		/// </summary>
		public string BuildPath(){ string path=Name; bool needsSeparator=(BasePath.Length > 0) && (!BasePath.EndsWith("/")); if(needsSeparator) path="/" + path; path=BasePath + path; return path; }
		public bool Matches(string value){ return (StringHelper2.L(Alias,value) || StringHelper2.L(Name,value) || StringHelper2.L(value,BuildPath())); }
	}
}
