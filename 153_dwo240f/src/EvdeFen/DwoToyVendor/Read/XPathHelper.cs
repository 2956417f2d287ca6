/*
 * Evaluates a small XPath subset against an XPathHandler, which keeps a current path and navigates
 * by path strings. LinkXPathNodes turns a path into XPathNode steps: numeric indexes are folded
 * into the name, other predicates are kept apart, '@' marks an attribute, '.' is dropped and '..'
 * pops a step. ExtractNodeValueString joins the steps into a concrete path, resolving predicate
 * steps to positions, and moves the handler there. Select and Exist build on it and leave the
 * handler at the match. SelectNodes returns concrete paths such as /[1]/[2]/ and restores the
 * handler's path when done.
 */
using System;
using System.Collections.Generic;
using MelmeTro;
using EvdeFen.DwoToyCommon;
using EvdeFen.DwoToyCommon.Parser;

namespace EvdeFen.DwoToyVendor.Read {
  internal sealed class XPathHelper {

    /// <summary>
    /// When the last step is an attribute, returns that attribute's value on the owning element.
    /// Otherwise returns the matched node's current value. Returns null for an empty path or no
    /// match.
    /// </summary>
    public static string Select(XPathHandler xPathHandler, string xPath) {
      if (xPathHandler == null) {
        throw new RSBException("XPathHelper", "XPath handler must be set");
      }
      if (Utils.IsNullOrEmptyString(xPath)) {
        return null;
      }
      
      List<XPathNode> xPathNodes = GetXPathNodes(xPath);
      if (xPathNodes == null) {
        return null;
      }
      
      if (ExtractNodeValueString(xPathHandler, xPathNodes)) {
        XPathNode lastXPathNode = xPathNodes[xPathNodes.Count - 1];
        if (lastXPathNode.Type == 1) {
          return xPathHandler.GetAttrValue(lastXPathNode.Name);
        } else {
          return xPathHandler.GetCurrentValue();
        }
      }
      
      return null;
    }

    /// <summary>
    /// Returns true when the path resolves. On success the handler is left positioned at the match.
    /// </summary>
    public static bool Exist(XPathHandler xPathHandler, string xPath) {
      if (xPathHandler == null) {
        throw new RSBException("XPathHelper", "XPath handler must be set");
      }
      if (Utils.IsNullOrEmptyString(xPath)) {
        return false;
      }

      return ExtractNodeValueString(xPathHandler, GetXPathNodes(xPath));
    }

    /// <summary>
    /// With keepOrder, walks the tree level by level from a known base path, so every matching node
    /// at every step is found. Without it, resolves the path once and lists the numbered siblings
    /// or children of the match. Either way the result is a list of concrete paths.
    /// </summary>
    public static List<string> SelectNodes(XPathHandler xPathHandler, string xPath, bool keepOrder) {
      if (xPathHandler == null) {
        throw new RSBException("XPathHelper", "XPath handler must be set");
      }

      List<string> xPaths = new List<string>();
      if (Utils.IsNullOrEmptyString(xPath)) {
        return xPaths;
      } else {
        string parsedXPath = xPath;
        // Remove the '*' from xpath right now for we handle 'Element1/Element2/*' and 'Element1/Element2/' the same.
        if (parsedXPath.Length > 1 && parsedXPath.EndsWith("/*")) {
          parsedXPath = parsedXPath.Substring(0, parsedXPath.Length - 1);
        }

        if ("/".Equals(parsedXPath)) {
          xPaths.Add("/[1]/");
          return xPaths;
        } else {
          string currPath = Utils.ValueOrDefault(xPathHandler.GetCurrentPath(), "/");

          bool absolutePath = parsedXPath.StartsWith("/");
          List<XPathNode> currNodes = null;
          List<XPathNode> xPathNodes = null;
            
          // Joins a relative path onto the current path. The keepOrder branch copies the current
          // steps first, because LinkXPathNodes appends to the list it is given. The prefix
          // comparison below needs currNodes unchanged, and without the copy both lists would be
          // the same object.
          if (!absolutePath && !currPath.Equals("/")) {
            currNodes = GetXPathNodes(currPath);

            if (keepOrder) {
              List<XPathNode> fullXPathNodes = new List<XPathNode>();
              foreach (XPathNode xpn in currNodes) {
                fullXPathNodes.Add(xpn);
              }
              xPathNodes = LinkXPathNodes(parsedXPath, fullXPathNodes);
            } else {
              xPathNodes = LinkXPathNodes(parsedXPath, currNodes);
            }
          } else {
            // Relative path from the root, treat it as absolute.
            if (!absolutePath) {
              // Prepends the empty-named root step that parsing /x would produce, so x becomes the
              // same as /x.
              absolutePath = true;
              xPathNodes = new List<XPathNode>();
              XPathNode xPathNode = new XPathNode();
              xPathNode.Name = "";
              xPathNodes.Add(xPathNode);
            }

            // For an absolute path xPathNodes is still null here, so LinkXPathNodes starts a new
            // list.
            xPathNodes = LinkXPathNodes(parsedXPath, xPathNodes);
          }
          if (xPathNodes == null || (xPathNodes.Count <= 0)) {
            return xPaths;
          }
          try {
            if (keepOrder) {           
              int start = 0;
              string absPath = currPath;
              if (absolutePath) {
                // Index 1 holds the document element step, since index 0 is the empty root. For
                // /root/x it is root: it passes if it is a bare [1] or names the element at /[1]/.
                xPathHandler.SetPath(absPath = "/[1]/");
                // handle absolute
                XPathNode firstNode = xPathNodes[1];
                if (!((firstNode.Type == 0 && "[1]".Equals(firstNode.Name)
                  && (firstNode.Predicates == null || firstNode.Predicates.Count <= 0)) || IsXPathExist(xPathHandler, absPath, firstNode))) {
                  return xPaths;
                }
                start = 2;
              } else {                
                // Counts the leading steps shared by the current path and the target. For example,
                // current /[1]/[2]/ gives ["", "[1]", "[2]"], and x appended gives ["", "[1]",
                // "[2]", "x"], so start is 3. Fewer than 2 means not even the document element is
                // shared.
                for (; (start < currNodes.Count) && (start < xPathNodes.Count) && 
                  currNodes[start].Equals(xPathNodes[start]); ++start) { }

                if (start < 2) {
                  return xPaths;
                }
                // Has common path

                if (start < currNodes.Count) {
                  // Auto seek to a common base path.
                  StrBuf currXPath = new StrBuf();
                  // This is reached when '..' climbed above the current node. For example, current
                  // /[1]/[2]/ with ../y shares 2 steps, giving base /[1]/.
                  for (int i = 0; i < start; i++) {
                    currXPath.Append(currNodes[i].Name).Append("/");
                  }
                  xPathHandler.SetPath(absPath = currXPath.ToString());
                } else if (!absPath.EndsWith("/")) {
                  absPath += "/";
                }
              }

              // A trailing slash adds a final unnamed step. IsXPathExist accepts it for every
              // child, because its Name is null.
              if (parsedXPath.EndsWith("/")) {
                XPathNode selfNode = new XPathNode();
                selfNode.Name = null;
                xPathNodes.Add(selfNode);
              }

              // comonPaths holds the parent paths matched at the previous level, and xPaths
              // collects their matching children. The loop stops early when a level matches
              // nothing.
              List<string> comonPaths = new List<string>();
              xPaths.Add(absPath);
              for (; (start < xPathNodes.Count) && (xPaths.Count > 0); ++start) {
                comonPaths.Clear();
                comonPaths = xPaths;
                xPaths = new List<string>();
                XPathNode xPathNode = xPathNodes[start];
                // A step such as [3] or item[2], with no other predicate, is moved to directly
                // instead of testing every child.
                bool indexedNode = xPathNode.Type == 0 && (xPathNode.Name != null) &&
                  (xPathNode.Predicates == null || xPathNode.Predicates.Count <= 0) &&
                  xPathNode.Name.Contains("[") && xPathNode.Name.EndsWith("]") &&
                  Utils.IsNumeric(xPathNode.Name.Substring(xPathNode.Name.IndexOf('[') + 1,
                  xPathNode.Name.Length - 1 - (xPathNode.Name.IndexOf('[') + 1)));
                for (int i = 0; i < comonPaths.Count; i++) {
                  string parentPath = comonPaths[i];
                  xPathHandler.SetPath(parentPath);
                  if (indexedNode) {
                    if (xPathHandler.MoveTo(xPathNode.Name)) {
                      xPaths.Add(parentPath + xPathNode.Name + "/");
                    }
                  } else {
                    // Walk all child nodes by position.
                    int onQueue = 1;
                    string childPath = "[1]";
                    // Enters each child by position so IsXPathExist sees its element name, then
                    // returns to the parent with "..". It stops at the first position MoveTo
                    // rejects.
                    while (xPathHandler.MoveTo(childPath)) {
                      xPathHandler.SetPath(childPath);
                      string nodePath = parentPath + childPath + "/";
                      if (IsXPathExist(xPathHandler, nodePath, xPathNode)) {
                        xPaths.Add(nodePath);
                      }
                      xPathHandler.SetPath("..");
                      childPath = "[" + (++onQueue) + "]";
                    }
                  }
                }
              }
                
              comonPaths.Clear();
              // If a level matched nothing before the last step, no paths are returned.
              if (start < xPathNodes.Count) {
                xPaths.Clear();
              }
            } else {
              // This leaves the handler at the resolved node, whose path is the base for the
              // listed paths.
              if (!ExtractNodeValueString(xPathHandler, xPathNodes)) {
                return xPaths;
              }
              string parentPath = xPathHandler.GetCurrentPath();
              char c1 = parsedXPath[parsedXPath.Length - 1];
              char c2 = parentPath[parentPath.Length - 1];
              // Makes the base path's trailing slash agree with the requested path. A request
              // ending in / lists children, and one without it lists numbered siblings.
              if (c1 != c2) {
                if (c2 == '/') {
                  parentPath = parentPath.Substring(0, parentPath.Length - 1);
                } else if (c1 == '/') {
                  parentPath = parentPath + '/';
                }
              }
              // The node is the end of XPATH, handle predicates for the end.
              // Processed selectNodes('/') check already.
              if (parsedXPath.EndsWith("]")) {
                xPaths.Add(parentPath);
              } else {
                int start = 1;
                // The match already proves [1] exists, so it is added without a probe. Then [2],
                // [3] and so on are probed until MoveTo fails.
                if (c1 != '/') {
                  // not '/'
                  xPaths.Add(parentPath + "[1]");
                  start = 2;
                }

                for (; ; ) {
                  string currxPath = parentPath + "[" + start++ + "]";
                  if (!xPathHandler.MoveTo(currxPath)) {
                    break;
                  }
                  xPaths.Add(currxPath);
                }
              }
            }
          } finally {
            // Restores the caller's path on every exit, including the early returns inside the
            // try.
            xPathHandler.SetPath(currPath);
          }
        }
      }
      return xPaths;
    }

    /// <summary>
    /// Joins step names with '/', so ["", "[1]", "x"] becomes /[1]/x/. A predicate step becomes the
    /// position found by subnodeWithPredicate. A final attribute step is left off, so the path ends
    /// at its owner. The handler moves there only if MoveTo accepts the whole path.
    /// </summary>
    private static bool ExtractNodeValueString(XPathHandler xPathHandler, List<XPathNode> xPathNodes) {
      if (xPathHandler == null) {
        throw new RSBException("XPathHelper", "XPath handler must be set");
      }
      if (xPathNodes == null || xPathNodes.Count == 0) {
        return false;
      }

      StrBuf path = new StrBuf();
      for (int index = 0; index < xPathNodes.Count; ++index) {
        XPathNode xPathNode = xPathNodes[index];
        if (xPathNode.Type == 1) {
          if (index == xPathNodes.Count - 1) {
            break;
          }
          throw new RSBException("XPathHelper", "@Attribute should at end of xpath");
        }

        string name = xPathNode.Name;
        if (xPathNode.Predicates != null && xPathNode.Predicates.Count > 0) {
          // Returns a positional name such as [2], relative to the path built so far, or nothing
          // when no child matches.
          name = subnodeWithPredicate(xPathHandler, path.ToString(), xPathNode);
          if (Utils.IsNullOrEmptyString(name)) {
            // it may be not exist
            return false;
          }
        }
        path.Append(name).Append("/");
      }

      if (!xPathHandler.MoveTo(path.ToString())) {
        return false;
      }
      xPathHandler.SetPath(path.ToString());
      return true;
    }

    // Find the position of the child node that matches the predicates.
    private static string subnodeWithPredicate(XPathHandler xPathHandler, string parentPath, XPathNode xPathNode) {
      if (xPathHandler == null) {
        throw new RSBException("XPathHelper", "XPath handler must be set");
      }
      if (xPathNode == null || xPathNode.Type != 0) {
        throw new RSBException("XPathHelper", "Node must be element type");
      }
      if (xPathNode.Predicates == null || xPathNode.Predicates.Count <= 0) {
        return xPathNode.Name;
      }
      if (!xPathHandler.MoveTo(parentPath + xPathNode.Name)) {
        return null;
      }

      try {
        for (int i = 1; ; ++i) {
          string position = "[" + i + "]";
          string desiredPath = parentPath + position;
          if (!xPathHandler.MoveTo(desiredPath)) {
            break;
          }
          xPathHandler.SetPath(desiredPath);
          if (xPathNode.Name.Equals(xPathHandler.GetNodeElemtName()) &&
            IsValuesEqual(xPathHandler, desiredPath, xPathNode.Predicates)) {
            return position;
          }
        }
      } finally {
        xPathHandler.SetPath(parentPath);
      }
      return null;
    }

    // Helper for find node (node type only)
    private static bool IsXPathExist(XPathHandler xPathHandler, string subXPath, XPathNode xPathNode) {
      // Tests the node the handler is on now, so callers must position it first. A null name is
      // the trailing-slash step and matches any node. Only predicates use subXPath.
      if (xPathNode.Type == 0 && xPathNode.Name == null) {
        return true;
      } else if (xPathNode.Type == 0 && xPathNode.Name.Equals(xPathHandler.GetNodeElemtName())) {
        if (xPathNode.Predicates == null || xPathNode.Predicates.Count <= 0) {
          return true;
        }
        return IsValuesEqual(xPathHandler, subXPath, xPathNode.Predicates);
      } else {
        if (xPathNode.Type == 1) {
          throw new RSBException("XPathHelper", "@Attribute doesn't support for SelectNodes.");
        }
        return false;
      }
    }

    // Helper for filter node.
    private static bool IsValuesEqual(XPathHandler xPathHandler, string subXPath, List<String> predicates) {
      int index = 0;
      for (; index < predicates.Count; ++index) {
        string oneRaw = predicates[index];
        string[] rawPredicate = splitPredicate(oneRaw);

        string predicate1 = rawPredicate[0];
        string predicate2 = rawPredicate[1];

        if (predicate1.Equals(predicate2)) {
          continue;
        }

        if (index > 0) {
          xPathHandler.SetPath(subXPath);
        }

        if (!JudgeOnPredicate(xPathHandler, subXPath, predicate1, predicate2)) {
          break;
        }
      }

      xPathHandler.SetPath(subXPath);
      return index >= predicates.Count;
    }

    // Spilt predicate.
    private static string[] splitPredicate(String rawPredicate) {
      bool quoted = rawPredicate.StartsWith("\"") || rawPredicate.StartsWith("'");
      char boundary = rawPredicate[0];

      // Test predicate1.
      int index = quoted ? 1 : 0;
      while (index < rawPredicate.Length) {
        char c = rawPredicate[index];
        if (quoted && c == boundary) {
          quoted = false;
        } else if (!quoted && c == '=') {
          break;
        }
        ++index;
      }

      string predicate1 = rawPredicate.Substring(0, index);
      string predicate2 = null;
      if (index < rawPredicate.Length) {
        predicate2 = rawPredicate.Substring(index + 1);
      }
      string[] returnValue = new String[2];
      returnValue[0] = predicate1;
      returnValue[1] = predicate2;
      return returnValue;
    }

    // Helper func for filter node
    private static bool JudgeOnPredicate(XPathHandler xPathHandler, string subXPath, string predicate1, 
      string predicate2) {
      string predicate1Value = null;
      if (predicate1.StartsWith("'") || predicate1.StartsWith("\"")) {
        predicate1Value = predicate1.Substring(1, predicate1.Length - 2);
      } else if (predicate1.StartsWith("@")) {
        predicate1Value = xPathHandler.GetAttrValue(predicate1.Substring(1));
      } else if (predicate1.Equals(".")) {
        predicate1Value = xPathHandler.GetCurrentValue();
      } else {
        predicate1Value = Select(xPathHandler, 
          (subXPath.EndsWith("/") ? (subXPath + predicate1) : (subXPath + "/" + predicate1)));
      }

      if (predicate2 == null) {
        return !Utils.IsNullOrEmptyString(predicate1Value);
      } else {
        // The left side's Select may have moved the handler, so it is put back before the right
        // side is read.
        xPathHandler.SetPath(subXPath);
        string predicate2Value = null;
        if (predicate2.StartsWith("'") || predicate2.StartsWith("\"")) {
          predicate2Value = predicate2.Substring(1, predicate2.Length - 2);
        } else if (predicate2.StartsWith("@")) {
          predicate2Value = xPathHandler.GetAttrValue(predicate2.Substring(1));
        } else if (predicate2.Equals(".")) {
          predicate2Value = xPathHandler.GetCurrentValue();
        } else {
          predicate2Value = Select(xPathHandler, 
            (subXPath.EndsWith("/") ? (subXPath + predicate2) : (subXPath + "/" + predicate2)));
        }

        return !(Utils.IsNullOrEmptyString(predicate1Value)) && predicate1Value.Equals(predicate2Value) ? true : false;
      }
    }

    private static List<XPathNode> GetXPathNodes(string xPath) {
      List<XPathNode> nodes = LinkXPathNodes(xPath, null);
      return nodes;
    }

    // Analyst
    private static List<XPathNode> LinkXPathNodes(string xPath, List<XPathNode> existNodes) {
      if (Utils.IsNullOrEmptyString(xPath)) {
        return null;
      }
      List<XPathNode> existedOrNewNodes = existNodes == null ? new List<XPathNode>() : existNodes;

      StrBuf buffer = new StrBuf();
      XPathNode currNode = new XPathNode();

      for (int index = 0; index < xPath.Length; ++index) {
        char c = xPath[index];
        switch (c) {
          // Each '/' closes the step before it, even an empty one, so a leading '/' yields the
          // empty-named root step.
          case '/':
            currNode.Name = buffer.ToString();
            CheckAndAddDownTo(existedOrNewNodes, currNode);
            currNode = new XPathNode();
            buffer.Clear(0);
            break;
          case '[':
            StrBuf predicateBuffer = new StrBuf();
            bool quoted = false; char boundary = '\"';
            // A ']' inside a quoted part does not close the predicate.
            for (index++; index < xPath.Length; ++index) {
              char cc = xPath[index];
              if (quoted) {
                if (cc == boundary) {
                  quoted = false;
                }
              } else if (cc == ']') {
                break;
              } else if (cc == '\'' || cc == '"') {
                quoted = true;
                boundary = cc;
              }
              predicateBuffer.Append(cc);
            }

            // A numeric predicate becomes part of the name as a position. Any other predicate is
            // kept on the node as raw text.
            if (Utils.IsInteger(predicateBuffer.ToString())) {
              buffer.Append('[').Append(predicateBuffer.ToString()).Append(']');
            } else {
              if (currNode.Predicates == null) {
                currNode.Predicates = new List<string>();
              }

              currNode.Predicates.Add(predicateBuffer.ToString());
            }
            break;
          case '@':
            currNode.Type = 1;
            break;
          default:
            buffer.Append(c);
            break;
        }
      }

      // Adds a final step that has no trailing '/'.
      if (buffer.Length() > 0) {
        currNode.Name = buffer.ToString();
        CheckAndAddDownTo(existedOrNewNodes, currNode);
      }

      return existedOrNewNodes;
    }

    /// <summary>
    /// Rejects any step after an attribute, drops '.', and treats '..' as removing the previous
    /// step. For example, ["", "a"] plus .. gives [""], while [""] or an empty list plus .. throws.
    /// </summary>
    private static void CheckAndAddDownTo(List<XPathNode> xPathNodes, XPathNode newNode) {
      XPathNode prevNode = xPathNodes.Count > 0 ? xPathNodes[xPathNodes.Count - 1] : null;
      if (prevNode != null && prevNode.Type == 1) {
        throw new RSBException("XPathHelper", "@Attribute should at end of xpath.");
      }

      if (newNode.Type == 1) {
        xPathNodes.Add(newNode);
        return;
      }

      if (".".Equals(newNode.Name)) {
        return;
      } else if ("..".Equals(newNode.Name)) {
        if (xPathNodes.Count < 1 || 
            (xPathNodes.Count == 1 && prevNode.Type == 0 &&
            "".Equals(prevNode.Name))) {
          throw new RSBException("XPathHelper", "Invalid XPath.");
        }
        xPathNodes.RemoveAt(xPathNodes.Count - 1);
      } else {
        xPathNodes.Add(newNode);
      }
    }
  }
}
