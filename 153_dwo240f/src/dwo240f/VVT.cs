/*
 * Builds a list of VVD nodes from the entries below a requested node, either listing everything
 * under it or only the entries that match the remaining segments of a requested path. fL fills the
 * list from the root nodes that D.Tk returns and expands those that have nested content. r chooses
 * between a full listing (CollectNodes) and pattern matching (CollectMatchingNodes). Both walkers
 * open each level with this.S, read its entries, and descend into any entry whose VVL.S descriptor
 * is not Invalid, calling fN and fB first. resultsList is shared by all of them and read back
 * through IB, and directoryRetrievalDepth bounds every walk.
 */
using System;

namespace dwo240f
{
  internal sealed class VVT : VVL
  {
    //
    // The list that is populated by the file retrieval methods implemented in this driver.
    //
    private VJq resultsList;

    //
    // Depth of recursion that should be used when looking for files in subdirectories.
    //
    private readonly int directoryRetrievalDepth;

    public VVT(VgD FileDataSource, VVO connectionProps, VVV dataSrcLogger) :
      base(FileDataSource, connectionProps, dataSrcLogger)
    {
      //
      // Set the default value for the resultsList field
      //
      this.resultsList = VVA.Lw(connectionProps);

      bool includeSubDirectories = LA.LS(connectionProps.d("IncludeSubdirectories"), false);
      // A value of -1 turns the depth limit off, because every check applies it only when it is
      // zero or more. With IncludeSubdirectories false the limit is 0, so entries deeper than the
      // first level are dropped.
      this.directoryRetrievalDepth = includeSubDirectories ? LA.LQ(connectionProps.d("DirectoryRetrievalDepth"), -1) : 0;
    }

    protected internal override void fL(VVD fileNode)
    {
      VJq databaseRootNodes = D.Tk(fileNode);

      // When D.Tk returns no nodes, that empty list becomes the result and nothing else runs.
      bool excludeRequestedPath = databaseRootNodes.Lq() != 0;

      if (!excludeRequestedPath)
      {
        resultsList = databaseRootNodes;
        return;
      }

      // Otherwise a fresh list from VVA.i() replaces the one set in the constructor, so results
      // from an earlier call are discarded.
      this.resultsList = VVA.i();

      for (int i = 0; i < databaseRootNodes.Lq(); ++i)
      {
        VVD databaseRootNode = databaseRootNodes.EN(i);

        resultsList.Add(databaseRootNode);

        //
        // Check whether node might have children
        //
        VVL.tE fileDesc = VVL.S(databaseRootNode.IM());

        // A node is expanded only when IP() is true and its VVL.S descriptor is valid; every other
        // root node is kept as it is.
        if ((databaseRootNode.IP()) && (fileDesc != VVL.tE.Invalid))
        {
          // Depth counts from one level below the requested node. For example, if VVA.e yields 1,
          // expansion starts at depth 2: it is skipped when the limit is 0 or 1 and runs when the
          // limit is -1.
          int initialDepth = VVA.e(fileNode.Iu(), databaseRootNode) + 1;

          if ((initialDepth > this.directoryRetrievalDepth) && (this.directoryRetrievalDepth != -1))
            continue;

          string filePath = databaseRootNode.Iu();
          try
          {
            // When d is set, a path is built with LA.LL from LA.i() and IM(), opened as a VsX and
            // passed to K.fu, and a clone of the node is passed to D.Tr. That path then replaces
            // the node path for the walk.
            if (this.d)
            {
              filePath = LA.LL(LA.i(), databaseRootNode.IM());
              VsI actualFileNode = null;
              try
              {
                actualFileNode = new VsX(filePath, false);
                base.K.fu(actualFileNode);

                D.Tr(databaseRootNode.Clone() as VVD);
              }
              finally
              {
                if (actualFileNode != null)
                {
                  // Ag() runs on the VsX even when K.fu or D.Tr throws.
                  actualFileNode.Ag();
                }
              }
            }

            VJq tmpResultsList = VVA.Lw(L);

            CollectNodes(databaseRootNode.Iu(), fileDesc, filePath, tmpResultsList, initialDepth);

            // Child entries go into a separate list and are appended with c only after the whole
            // walk succeeds, so a failing walk adds nothing for this node.
            resultsList.c(tmpResultsList);
          }
          catch (Exception e) { throw new EM(e); }
          finally
          {
            if (this.d)
            {
              // The path built under d is passed to LA.jx whether the walk succeeded or not.
              LA.jx(filePath);
            }
          }
        }
      }
    }

    protected internal override void r(VVD fileNode, VVL.tE fileDesc, string filePath, string[] remainingExplodedPath, int headIndex, string virtPath)
    {
      // When headIndex equals the segment count, every requested segment has already been
      // resolved, so everything below the node is listed starting from depth 0.
      bool requestedPathIsAbsPath = headIndex == remainingExplodedPath.Length;

      if (requestedPathIsAbsPath)
      {
        CollectNodes(fileNode.Iu(), fileDesc, filePath, this.resultsList, 0);
      }
      else
      {
        this.CollectMatchingNodes(fileDesc, filePath, remainingExplodedPath, headIndex, this.resultsList, virtPath, 0);
      }
    }

    public VJq IB()
    {
      return resultsList;
    }

    /// <summary>
    /// Recursively adds a VVD for each entry under parentNodePath to listToPopulate, descending
    /// into entries whose VVL.S descriptor is valid.
    /// </summary>
    private void CollectNodes(string parentNode, VVL.tE parentNodeType, string parentNodePath, VJq listToPopulate, int currentDepth)
    {
      if ((this.directoryRetrievalDepth >= 0) && (currentDepth > this.directoryRetrievalDepth))
        return;

      VVL.tb curNode = this.S(parentNodePath, parentNodeType);

      string curNodeManagedPath = LA.LL(LA.i(), LA.F());

      try
      {
        curNode.IM();

        for (int i = 0; i < curNode.Iu(); ++i)
        {
          string curNodeRelPath = curNode.fu(i);

          string curNodePath = n(parentNode, curNodeRelPath);

          // An entry made of several delimiter-separated segments sits deeper than its parent. For
          // three segments at currentDepth 1, the depth is 1 + 3 - 1 = 3.
          int curDepth = currentDepth + LA.oj(curNodeRelPath, true, JAE.Q()).Length - 1;

          if ((this.directoryRetrievalDepth >= 0) && (curDepth > this.directoryRetrievalDepth))
            continue;

          VVL.tE curFileDesc = VVL.S(curNodeRelPath);

          string curNodeVirtPath = GetLastSegment(curNodeRelPath);

          if (curFileDesc != VVL.tE.Invalid)
          {
            // fN and fB must run on curNode before the recursive call, which opens the combined
            // path built on the next line.
            curNode.fN(curNodeManagedPath);
            curNode.fB(curNodeRelPath);

            parentNodePath = LA.LL(curNodeManagedPath, curNodeRelPath);

            // Under a FileOnly parent no node is added for the nested entry, and its children keep
            // the parent's path and depth, so that level is flattened away.
            if (parentNodeType == VVL.tE.FileOnly)
            {
              curNodePath = parentNode;
            }
            else
            {

              // The last argument is true when the entry does not end with the delimiter that
              // JAE.Q() returns.
              listToPopulate.Add(
                new VVD(
                  L.H(),
                  curNodePath,
                  curNodeVirtPath,
                  !curNodeRelPath.EndsWith(JAE.Q())));
            }

            CollectNodes(curNodePath, curFileDesc,
                parentNodePath, listToPopulate,
                parentNodeType == VVL.tE.FileOnly ? curDepth : curDepth + 1);
          }
          else
          {
            // Plain entries of a FileOnly parent are not listed.
            if (parentNodeType != VVL.tE.FileOnly)
            {
              listToPopulate.Add(
                new VVD(
                  L.H(),
                  curNodePath,
                  curNodeVirtPath,
                  !curNodeRelPath.EndsWith(JAE.Q())));
            }
          }
        }
      }
      catch (Exception e)
      {
        throw new EM(e);
      }
      finally
      {
        // curNode is disposed and the LA.LL path is passed to LA.jl on every exit, including after
        // an exception is rethrown as EM.
        curNode.Dispose();

        LA.jl(curNodeManagedPath);
      }
    }

    /// <summary>
    /// Recursively lists the entries under parentNode that match remainingExplodedPath from
    /// headIndex onward. virtParentNode supplies the path the added nodes are reported under.
    /// </summary>
    private void CollectMatchingNodes(VVL.tE parentNodeType, string parentNode, string[] remainingExplodedPath, int headIndex, VJq listToPopulate, string virtParentNode, int depth)
    {
      // headIndex goes past the segment count only after a caller has used up every segment. Only
      // in that state does the depth limit apply here and does every entry match.
      bool requestPathHead = headIndex > remainingExplodedPath.Length;

      if (requestPathHead && (this.directoryRetrievalDepth >= 0) && (depth > this.directoryRetrievalDepth))
        return;

      VVL.tb curNode = this.S(parentNode, parentNodeType);

      string curNodeManagedPath = LA.LL(LA.i(), LA.F());
      try
      {
        curNode.IM();

        // A FileOnly parent is entered through its first entry, keeping the same headIndex and
        // depth. If that entry has no valid descriptor and the request is fully used up, the
        // parent itself is reported, with "/" as the delimiter when d is set.
        if (parentNodeType == VVL.tE.FileOnly)
        {
          string curNodeRelPath = curNode.fu(0);
          VVL.tE curFileDesc = VVL.S(curNodeRelPath);

          if (curFileDesc != VVL.tE.Invalid)
          {
            curNode.fN(curNodeManagedPath);
            curNode.fB(curNodeRelPath);

            parentNode = LA.LL(curNodeManagedPath, curNodeRelPath);
            CollectMatchingNodes(curFileDesc, parentNode, remainingExplodedPath, headIndex, listToPopulate, virtParentNode, depth);
          }
          else
          {
            if (requestPathHead)
              listToPopulate.Add(
                  new VVD(
                    L.H(),
                    virtParentNode,
                    GetLastSegment(virtParentNode, d ? "/" : JAE.Q()),
                    true));
          }
        }
        else
        {
          JqO prefixToMatch = new JqO();
          bool expectLeadingDelim = false;

          // Segments are joined into one prefix up to and including the first segment with a valid
          // VVL.S descriptor. For segments x, y, w where only y is valid, the prefix is x,
          // delimiter, y, and headIndex moves past y.
          while (headIndex < remainingExplodedPath.Length)
          {
            if (prefixToMatch.i() > 0)
              prefixToMatch.Pu(JAE.Q());

            prefixToMatch.Pu(remainingExplodedPath[headIndex]);

            if ((VVL.S(remainingExplodedPath[headIndex]) != VVL.tE.Invalid))
            {
              expectLeadingDelim = true;
              headIndex++;
              break;
            }

            headIndex++;
          }

          // If no segment had a valid descriptor, a trailing delimiter is appended, so only
          // entries that continue beyond the last segment match.
          if (!expectLeadingDelim)
          {
            prefixToMatch.Pu(JAE.Q());
          }

          for (int j = 0; j < curNode.Iu(); ++j)
          {
            string curNodeRelPath = curNode.fu(j);
            bool curNodeLocPathMatchesPattern = requestPathHead ? true : curNodeRelPath.StartsWith(prefixToMatch.ToString());

            if (!curNodeLocPathMatchesPattern)
              continue;

            string curNodeVirtPath = n(virtParentNode, curNodeRelPath);
            // Depth grows by the segments of the entry that lie beyond the prefix length, and is
            // clamped at zero.
            int curDepth = Math.Max(0, depth + LA.oj(JqD.H(curNodeRelPath, prefixToMatch.i()), true, JAE.Q()).Length - 1);

            if ((this.directoryRetrievalDepth >= 0) && (curDepth > this.directoryRetrievalDepth))
              continue;

            VVL.tE curFileDesc = VVL.S(curNodeRelPath);
            string curNodeVirtPathTemp = GetLastSegment(curNodeRelPath);

            if (curFileDesc != VVL.tE.Invalid)
            {
              /* If the current node is a directory one has two options:
               *
               * - Recursevly process remaining matched path agains all subdirs or
               *
               * - If this is the last directory passed by user in sharepath (or interesting in the case of pathpattern comparison)
               *   then let us report all directories matching the passed pattern raw
               */
              if (headIndex >= remainingExplodedPath.Length && !expectLeadingDelim)
              {
                // Once all segments are used up and no container segment ended the prefix,
                // matching entries that are not FileOnly are reported themselves, and their
                // children go one level deeper.
                if (curFileDesc != VVL.tE.FileOnly)
                {
                  listToPopulate.Add(
                    new VVD(
                      L.H(),
                      curNodeVirtPath,
                      curNodeVirtPathTemp,
                      !curNodeRelPath.EndsWith(JAE.Q())));
                  curDepth++;
                }
              }

              curNode.fN(curNodeManagedPath);
              curNode.fB(curNodeRelPath);

              parentNode = LA.LL(curNodeManagedPath, curNodeRelPath);
              // Passing headIndex + 1 when the segments are used up switches the child call into
              // the mode where every entry matches.
              CollectMatchingNodes(curFileDesc, parentNode, remainingExplodedPath, headIndex < remainingExplodedPath.Length ? headIndex : headIndex + 1, listToPopulate, curNodeVirtPath, curDepth);
            }
            else
            {
              // An entry without a valid descriptor is added unless JqD.t returns true for it and
              // the prefix.
              if (!JqD.t(curNodeRelPath, prefixToMatch.ToString()))
              {
                listToPopulate.Add(
                  new VVD(
                    L.H(),
                    curNodeVirtPath,
                    curNodeVirtPathTemp,
                    !curNodeRelPath.EndsWith(JAE.Q())));
              }
            }
          }
        }
      }
      catch (Exception e)
      {
        throw new EM(e);
      }
      finally
      {
        curNode.Dispose();

        LA.jl(curNodeManagedPath);
      }

    }

    /// <summary>
    /// Returns the final segment of virtPath, split on the delimiter that JAE.Q() returns.
    /// </summary>
    private static string GetLastSegment(string virtPath)
    {
      string filename = GetLastSegment(virtPath, JAE.Q());

      return filename;
    }

    private static string GetLastSegment(string virtPath, string delimiter)
    {
      string[] virtPathNodes = LA.oj(virtPath, true, delimiter);
      string filename = virtPathNodes[virtPathNodes.Length - 1];

      return filename;
    }
  }
}
