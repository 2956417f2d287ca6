/*
 * Copies values out of a document tree into a result row along a urI path. v follows the path's
 * first-child chain through the document. R stores the node found at the row position given by the
 * path's dar. Nodes whose cwl is 3 or 4 are serialized with uhN, and other nodes contribute W
 * directly.
 */
using System;
using cx6k;
using dgF023;
using dC56;
using AHA;
using System.Data.Common;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using dgp200P;

namespace dgp200P
{
  internal sealed class urS
  {
    /// <summary>
    /// A null document leaves the row untouched, while a path that finds no node writes null into
    /// its slot.
    /// </summary>
    internal static void R(object[] row, uYz document, urI path, bool firstOption, bool secondOption)
    {
      bool condition = !(null == document);
      if (!condition)
      {
      }
      else
      {
        uYz node = v(document, path);
        object value = null;
        condition = node != null;
        if (condition)
        {
          condition = node.cwl != 3 && !(node.cwl == 4);
          if (!condition)
          {
            uhN writer = new uhN(firstOption, secondOption);
            writer.Am(node);
            value = writer.Er();
          }
          else
          {
            value = node.W;
          }
        }
        row[path.dar] = value;
      }
    }

    /// <summary>
    /// Only the first child of the path is followed at each level, so a branched tree is read along
    /// one branch. A path leaf named $ROOT matches whatever node was reached; otherwise the leaf's
    /// name must equal the node's P.
    /// </summary>
    internal static uYz v(uYz node, urI path)
    {
      bool condition = !(null == node);
      if (!condition)
      {
        return null;
      }
      else
      {
        bool hasChildren = !(null == path.Q);
        if (!hasChildren)
        {
          bool differentName = !path.U.Equals(node.P);
          if (!differentName)
          {
            return node;
          }
          else
          {
            bool notRoot = !path.U.Equals("$ROOT");
            if (!notRoot)
            {
              return node;
            }
            else
            {
              return null;
            }
          }
        }
        else
        {
          urI child = path.Q.cF(0);
          return v(node.o(child.U), child);
        }
      }
    }
  }
}
