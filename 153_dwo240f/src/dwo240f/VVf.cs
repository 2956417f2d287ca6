/*
 * Replicates a requested node through the data source. When the request points inside nested
 * content, it first resolves that content to a path and replicates from there. r replicates
 * directly when the path is fully matched and FileOnly. Otherwise ExtractToLocalPath walks the
 * remaining segments recursively, ReplicateFile replicates the result through a fresh VJV source,
 * and CleanUp runs on the extracted path. Replicate sets the logger's fN flag around each Tr call.
 */
using System;

namespace dwo240f
{
  internal sealed class VVf : VVL
  {
    public VVf(VgD FileDataSource, VVO connectionProps, VVV dataSrcLogger) :
      base(FileDataSource, connectionProps, dataSrcLogger)
    {
    }

    protected internal override void fL(VVD fileNode)
    {
      Replicate(D, K, fileNode);
    }

    protected internal override void r(VVD fileNode, VVL.tE fileDesc, string filePath, string[] remainingExplodedPath, int headIndex, string virtPath)
    {
      // The direct route is taken only when headIndex equals the segment count and fileDesc is
      // FileOnly.
      bool hasMatchedPath = !((headIndex != remainingExplodedPath.Length) || (fileDesc != VVL.tE.FileOnly));

      if (hasMatchedPath)
      {
        this.fL(fileNode);
        return;
      }

      string copiedFilePath = null;
      try
      {
        copiedFilePath = ExtractToLocalPath(fileDesc, filePath, remainingExplodedPath, headIndex);

        ReplicateFile(copiedFilePath, fileNode.Iu());
      }
      catch (Exception e)
      {
        throw new EM(e);
      }
      finally
      {
        // CleanUp runs in finally, and is skipped when LA.Gh is true for the extracted path.
        if (!LA.Gh(copiedFilePath))
        {
          this.CleanUp(copiedFilePath);
        }
      }
    }

    private static void Replicate(VgD FileDataSource, VVV dataSrcLogger, VVD fileNode)
    {
      try
      {
        // fN gets true only for FileOnly nodes, and is reset to false in finally even when Tr
        // throws.
        dataSrcLogger.fN(VVL.S(fileNode.Iu()) == VVL.tE.FileOnly);
        FileDataSource.Tr(fileNode);
      }
      finally
      {
        dataSrcLogger.fN(false);
      }
    }

    private void ReplicateFile(string sharepointFilePath, string fileNodeFilePath)
    {
      // When LA.Gh is true for the extracted path, an EM is thrown whose message holds the
      // original node path.
      if (LA.Gh(sharepointFilePath))
      {
        throw new EM("Unable to find the file located in '" + fileNodeFilePath + "'");
      }

      VgD sharepointFileDataSource = null;

      try
      {
        VVD fileNode = new VVD(VVg.bT, sharepointFilePath, LA.i(sharepointFilePath), true);

        /* Use a new file data source */
        VVV dataSrcLogger = new VVV(this.L);
        // A new logger and a new VJV source are used, and the source's Ag() runs in finally.
        sharepointFileDataSource = new VJV(this.L, dataSrcLogger);

        /* Perform the data replication */
        Replicate(sharepointFileDataSource, dataSrcLogger, fileNode);
      }
      finally
      {
        if (sharepointFileDataSource != null)
        {
          sharepointFileDataSource.Ag();
        }
      }
    }

    /// <summary>
    /// Descends one nested level per call, joining segments until one has a valid descriptor, and
    /// returns the LA.LL path of the last level reached.
    /// </summary>
    private string ExtractToLocalPath(VVL.tE nodeDesc, string parentNodePath, string[] remainingExplodedPath, int headIndex)
    {
      string result = "";

      VVL.tb curNode = this.S(parentNodePath, nodeDesc);
      string curNodeManagedPath = LA.LL(LA.i(), LA.F());

      try
      {
        JqO prefixToMatch = new JqO();
        VVL.tE curNodeDesc = VVL.tE.Invalid;

        // A FileOnly node is entered through its first entry and keeps headIndex; other nodes use
        // up segments and recurse with headIndex + 1.
        if (nodeDesc == VVL.tE.FileOnly)
        {
          curNode.IM();

          string curNodeRelPath = curNode.fu(0);
          prefixToMatch.Pu(curNodeRelPath);
          curNodeDesc = VVL.S(curNodeRelPath);
        }
        else
        {
          while (headIndex < remainingExplodedPath.Length)
          {
            if (prefixToMatch.i() > 0)
              prefixToMatch.Pu(JAE.Q());

            prefixToMatch.Pu(remainingExplodedPath[headIndex]);
            curNodeDesc = VVL.S(remainingExplodedPath[headIndex]);

            if ((curNodeDesc != VVL.tE.Invalid))
            {
              break;
            }

            headIndex++;
          }
        }

        curNode.fN(curNodeManagedPath);
        curNode.fB(prefixToMatch.ToString());

        parentNodePath = LA.LL(curNodeManagedPath, prefixToMatch.ToString());

        if (curNodeDesc != VVL.tE.Invalid)
        {
          result += ExtractToLocalPath(curNodeDesc, parentNodePath, remainingExplodedPath, nodeDesc == VVL.tE.FileOnly ? headIndex : headIndex + 1);
        }
        else
        {
          result = parentNodePath;
        }
      }
      catch (Exception e)
      {
        throw new EM(e);
      }
      finally
      {
        // LA.jl runs on this level's path only while headIndex is still below the segment count.
        if (headIndex < remainingExplodedPath.Length)
        {
          LA.jl(curNodeManagedPath);
        }
        curNode.Dispose();
      }

      return result;
    }

    /// <summary>
    /// Passes filePath to LA.jx, then takes the first segment of the part after LA.i()'s length.
    /// When LA.Q is true for that segment combined with LA.i(), the result is passed to LA.jl.
    /// </summary>
    private void CleanUp(string filePath)
    {
      LA.jx(filePath);

      string relativePath = JqD.H(filePath, LA.i().Length);

      string rootLevelDir = relativePath.Contains(JAE.Q()) ? JqD.Q(relativePath, 0, relativePath.IndexOf(JAE.Q())) : relativePath;

      if (!LA.Gh(rootLevelDir))
      {
        string toDelete = LA.LL(LA.i(), rootLevelDir);

        if (LA.Q(toDelete))
        {
          LA.jl(toDelete);
        }
      }
    }
  }
}
