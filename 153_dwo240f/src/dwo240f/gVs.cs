/*
 * Declares a class whose only member is a private static object named syncRoot.
 */
namespace dwo240f {
using System.Diagnostics.CodeAnalysis;
using MelmeTro;
using System.Data.Common;
using System.Web;
internal class gVs {
   private static object syncRoot = new object();
}
}
