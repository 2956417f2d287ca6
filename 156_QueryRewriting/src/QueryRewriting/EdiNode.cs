using System;

namespace QueryRewriting
{

    /// <summary>
    /// EDINode class handles all relevant operations involving a node in
    /// an EDI data structure.
    /// </summary>
    internal class EdiNode : Asn1Base
    {
        /// <summary>
        /// Gets the value of the previous, or null if this is the root node
        /// </summary>
        /// <returns>the previous node or null</returns>
        public EdiNode GetParent()
        {
            return parent;
        }

        /// <summary>
        /// sets the value of the previous node or null if this is the root node
        /// </summary>
        /// <param name="previous">the previous node in the tree</param>
        public void SetParent(EdiNode previous)
        {
            parent = previous;
        }

        /// <summary>
        /// Gets the number of child nodes of this node
        /// </summary>
        /// <returns>the number of child nodes</returns>
        public virtual int GetChildCount()
        {
            return 0;
        }

        /// <summary>
        /// Gets the first child of this nodei.
        /// </summary>
        /// <returns></returns>
        public virtual EdiNode GetFirstChild()
        {
            return null;
        }

        /// <summary>
        /// Gets the last child of this nodei.
        /// </summary>
        /// <returns></returns>
        public virtual EdiNode GetLastChild()
        {
            return null;
        }

        /// <summary>
        /// Gets the pathway name of this node in simplified x-path terms.
        /// Applicable to element and loops only.
        /// </summary>
        /// <returns></returns>
        public virtual string GetName()
        {
            return "";
        }

        /// <summary>
        /// Gets the pathway name of the component type descrbed by this node.
        /// Useablbe with element and loops only.
        /// </summary>
        /// <returns></returns>
        public virtual string GetValue()
        {
            return "";
        }

        /// <summary>
        /// Gets the integer constant value of the type of node
        /// </summary>
        /// <returns></returns>
        public virtual int GetNodeType()
        {
            return 0;
        }

        /// <summary>
        /// Gets the next sibling node
        /// </summary>
        /// <returns></returns>
        public EdiNode GetNextSibling()
        {
            return nextSibling;
        }

        /// <summary>
        /// Sets the value of the next sibling node
        /// </summary>
        /// <param name="next">the next node in an x-path.</param>
        public void SetNextSibling(EdiNode next)
        {
            nextSibling = next;
            if (next != null)
            {
                next.previousSibling = this;
            }
        }

        /// <summary>
        /// sets the value of the previous sibling node
        /// </summary>
        /// <param name="prev_node">the previous node in an x-path</param>
        public void SetPreviousSibling(EdiNode prev_node)
        {
            previousSibling = prev_node;
            if (prev_node != null)
            {
                prev_node.nextSibling = this;
            }
        }

        /// <summary>
        /// inserts a child node at the end of the child list
        /// </summary>
        /// <param name="new_child"></param>
        public virtual void AppendChild(EdiNode new_child)
        {
        }

        /// <summary>
        /// inserts a child node at the specified child index if the index is out of range
        /// the node is inserted at the end of the child list.
        /// </summary>
        /// <param name="new_child"></param>
        /// <param name="index"></param>
        public virtual void InsertChild(EdiNode new_child, int index)
        {
        }

        /// <summary>
        /// gets the element or loop for this segment node or null if this is not a segment node
        /// </summary>
        /// <returns></returns>
        public virtual SegmentInstance GetData()
        {
            return null;
        }

        /// <summary>
        /// gets the element or component node associated with this node
        /// </summary>
        /// <returns></returns>
        public virtual SegmentInstance GetContext()
        {
            return null;
        }

        /// <summary>
        /// returns true if the element associated with this node has an element with name id
        /// whose content matches the match_value.
        /// <p/>
        /// This method uses only the top most element or loop in an EDI node tree.  Other
        /// wrapping nodes treat this method as a pass-through.
        /// <p/>
        /// This method will only call the getElement(String) method if this is an instance of
        /// of element or loop.
        /// </summary>
        /// <param name="id">the name of the element to examine </param>
        /// <param name="match_value">the value to match to the one contained</param>
        /// <returns>true if the one found has the value contianed in the match_vlaue param, false otherwise.</returns>
        public bool MatchElementValue(string id, string match_value)
        {
            SegmentInstance merge_element = this.GetContext();
            if (merge_element == null)
                return false;

            EdiElement elem = merge_element.FindElement(id);
            if (elem == null)
                return false;

            return StringHelper2.GM(match_value, elem.Y());
        }

        /// <summary>
        /// returns true if the element associated with this node has an subelement of the
        /// component node with the name pos_id whose content matches the match_value.
        /// <p/>
        /// This method uses only the top most element or loop in an EDI node tree.  Other
        /// wrapping nodes treat this method as a pass-through.
        /// <p/>
        /// This method will only call the getElement(String) method if this is an instance of
        /// of element or loop.
        /// </summary>
        /// <param name="pos_id">the name of the subelement in a component to examine</param>
        /// <param name="match_value">the value to match to the one contained.  If null, this method asserts true</param>
        /// <returns>true if the one found has the value contianed in the match_vlaue param, false otherwise.</returns>
        public bool MatchElementOrAnyValue(string pos_id, string match_value)
        {
            SegmentInstance elem = this.GetContext();
            if (elem == null)
            {
                return false;
            }

            EdiElement comp = elem.FindElement(pos_id);
            if (comp == null)
            {
                return false;
            }
            else
            {
                return (match_value == null || StringHelper2.GM(match_value, comp.Y()));
            }// end if-else
        }

        /// <summary>
        /// indicates whether or not the node name supplied matches the node name of this EDINode.
        /// </summary>
        /// <param name="api_name">the api name of the node to compare to the node name.</param>
        /// <returns>true if the name supplied matches the name of this node or if the name provided is
        /// equal to any node type, false otherwise.</returns>
        public virtual bool MatchesName(string api_name)
        {
            return (api_name == null || api_name.Length == 0 || api_name.Equals("*") ||
                    StringHelper2.GM(api_name, GetName()) || StringHelper2.GM(api_name, GetValue()));
        }

        /// <summary>
        /// recursively searches each sibling for the next unit in the x-path.
        /// May wrap other DataNode structures.
        /// </summary>
        /// <param name="dx_path">the remaining DXPath to search.</param>
        /// <param name="sibling_search">indicates whether or not the search should be restricted to the siblings at
        /// this level of the tree, true means that the search should be restricted to these siblings</param>
        /// <returns>the node found or null</returns>
        public EdiNode SelectNode(LineReader dx_path, bool sibling_search)
        {
            EdiNode result = null;
            string unit = dx_path.U();
            if (unit.Equals("."))
            {
                result = this;

            }
            else if (unit.Equals(".."))
            {
                result = parent;
            }
            else
            {
                int bracket = 0;
                int end = 0;
                string predicate = "";
                if ((bracket = unit.IndexOf("[", StringComparison.Ordinal)) > -1)
                {
                    end = unit.IndexOf("]", bracket, StringComparison.Ordinal);
                    predicate = StringHelper2.Cg(unit, bracket + 1, end).Trim();
                    string full_unit = unit;
                    unit = StringHelper2.Cg(unit, 0, bracket).Trim();
                    if (end + 1 < full_unit.Length && StringHelper2.Gb(full_unit, end + 1).Trim().Length > 0)
                    {
                        return null;
                    }
                }

                if (unit.Length > 0 && sibling_search && !this.MatchesName(unit))
                {
                    return null;
                }

                if (predicate.Length > 0 && GetFirstChild() != null)
                {
                    if (IsPositiveInteger(predicate))
                    {
                        int count = ParseInteger(predicate);
                        if (count < 1 || count > GetChildCount())
                        {
                            return null;
                        }
                        else
                        {
                            if (!sibling_search)
                            {
                                result = GetFirstChild();
                                while (result != null)
                                {
                                    if (result.MatchesName(unit))
                                    {
                                        --count;
                                    }
                                    if (count == 0)
                                    {
                                        break;
                                    }
                                    result = result.nextSibling;
                                }
                            }
                            else if (count != 1)
                            {
                                return null;
                            }
                        }

                    }
                    else if (predicate.StartsWith("@", StringComparison.Ordinal))
                    {
                        string name = "";
                        string value = "";
                        if ((bracket = predicate.IndexOf("=", 1, StringComparison.Ordinal)) > 1)
                        {
                            name = StringHelper2.Cg(predicate, 1, bracket).Trim();
                            bracket++;
                            end = predicate.Length - 1;
                            char q;
                            if ((q = predicate[end]) == '"' || q == '\'')
                            {
                                while (bracket <= end && predicate[bracket] == q)
                                {
                                    bracket++;
                                }
                            }

                            if ((q = predicate[end]) == '"' || q == '\'')
                            {
                                while (end >= bracket && predicate[end] == q)
                                {
                                    --end;
                                }
                            }

                            value = StringHelper2.Cg(predicate, bracket, end + 1).Trim();
                        }
                        else
                        {
                            name = StringHelper2.Gb(predicate, 1).Trim();
                        }


                        if (!sibling_search)
                        {
                            result = GetFirstChild();
                            while (result != null)
                            {
                                if (result.MatchesName(unit))
                                {
                                    if (result.MatchElementValue(name, value))
                                    {
                                        break;
                                    }
                                }

                                result = result.nextSibling;
                            }

                        }
                        else if (!this.MatchElementValue(name, value))
                        {
                            return null;
                        }

                    }
                    else if (predicate.StartsWith("last()", StringComparison.Ordinal))
                    {
                        int count = 0;
                        if ((bracket = predicate.IndexOf("-", StringComparison.Ordinal)) > -1)
                        {
                            string digits = StringHelper2.Gb(predicate, bracket + 1).Trim();

                            if (IsPositiveInteger(digits))
                            {
                                count = ParseInteger(digits);
                            }
                            else
                            {
                                return null;
                            }
                        }

                        result = GetLastChild();
                        while (result != null)
                        {
                            if (result.MatchesName(unit))
                            {
                                if (count == 0)
                                {
                                    break;
                                }
                                --count;
                            }

                            result = result.previousSibling;
                        }

                    }
                    else
                    {
                        string name = "";
                        string value = "";

                        if ((bracket = predicate.IndexOf("=", StringComparison.Ordinal)) > 0)
                        {
                            name = StringHelper2.Cg(predicate, 0, bracket).Trim();
                            bracket++;
                            end = predicate.Length - 1;
                            char q;
                            if ((q = predicate[end]) == '"' || q == '\'')
                            {
                                while (predicate[bracket] == q)
                                {
                                    bracket++;
                                }
                            }

                            if ((q = predicate[end]) == '"' || q == '\'')
                            {
                                while (predicate[end] == q)
                                {
                                    --end;
                                }
                            }

                            value = StringHelper2.Cg(predicate, bracket, end + 1).Trim();
                        }
                        else
                        {
                            name = predicate.Trim();
                            value = "";
                        }

                        if (!sibling_search)
                        {
                            result = GetFirstChild();
                            while (result != null)
                            {
                                if (result.MatchesName(unit))
                                {
                                    if (result.MatchElementOrAnyValue(name, value))
                                    {
                                        break;
                                    }
                                }

                                result = result.nextSibling;
                            }
                        }
                        else if (!this.MatchElementOrAnyValue(name, value))
                        {
                            return null;
                        }

                    }// end if-else if - else

                }
                else if (!sibling_search)
                {
                    result = GetFirstChild();
                    while (result != null)
                    {
                        if (result.MatchesName(unit))
                        {
                            break;
                        }

                        result = result.nextSibling;
                    }

                }


            }// end if-else if-else

            if (sibling_search)
            {
                result = this;
            }

            if (dx_path.F() && result != null)
            {
                return result.SelectNode(dx_path, false);
            }
            else
            {
                return result;
            }
        }

        /// <summary>
        /// gets the X12 dx_path for this node.
        /// </summary>
        /// <returns></returns>
        public virtual string GetPath()
        {
            if (parent != null)
            {
                return parent.GetPathFrom(this);
            }
            else
            {
                return "";
            }// end if-else			
        }

        /// <summary>
        /// internal method call.  This method should be called from the previous node.
        /// The node calling this method will check for i
        /// </summary>
        /// <param name="d"></param>
        /// <returns></returns>
        protected internal string GetPathFrom(EdiNode d)
        {
            string result = this.GetPath();
            int index = 0;
            string name = d.GetName();
            EdiNode x = this.GetFirstChild();
            while (x != null)
            {
                if (StringHelper2.GM(name, x.GetName()))
                {
                    ++index;
                }

                if (x == d)
                {
                    return result + "/" + name + "[" + index + "]";
                }

                x = x.GetNextSibling();
            }

            return result;
        }

        /// <summary>
        /// attempts to determine if the string is a valid positive integer
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        private static bool IsPositiveInteger(string s)
        {
            int len = s.Length;
            for (int i = 0; i < len; i++)
            {
                if (!char.IsDigit(s[i]))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// converts the string to a number
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        private static int ParseInteger(string s)
        {
            int count = 0;
            int len = s.Length;
            for (int i = 0; i < len; i++)
            {
                count = count * 10 + (s[i] - '0');
            }

            return count;
        }

        /// <summary>
        /// The previous node or null if this is the root node
        /// </summary>
        private EdiNode parent = null;

        /// <summary>
        /// The next sibling node in x-path.
        /// </summary>
        private EdiNode nextSibling = null;

        /// <summary>
        /// The previous sibling node in x-path.
        /// </summary>
        private EdiNode previousSibling = null;


    }//end EDINode


}
