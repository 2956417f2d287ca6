/*
 * Holds two plain integers as one mutable value, with no behavior of its own.
 */
using System.Data.SqlClient;
using System.Diagnostics.CodeAnalysis;
using System.Web;
using System.Xml.Serialization;
using System.Xml.Schema;
namespace QueryRewriting
{
  internal sealed class IntPair
  {
    /// <summary>
    /// Both fields start at zero until a caller assigns them.
    /// </summary>
    public int First;
    public int Second;
  }
}
