/*
 * Defines a cXo subclass with no members beyond its constructor.
 */
using System;
using System.Data.Common;
using System.Data.SqlTypes;

using FileStream = System.IO.FileStream;
using FileMode = System.IO.FileMode;
using Environment = System.Environment;
using Directory = System.IO.Directory;
using static System.IO.Path;

namespace eg220n
{
internal class cTh : cXo
{

/// <summary>
/// Forwards both strings unchanged, in the same order, to the cXo constructor.
/// </summary>
public cTh(string d, string e) : base(d, e)
{
}

}

}
