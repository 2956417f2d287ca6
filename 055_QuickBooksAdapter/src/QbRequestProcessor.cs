/*
 * Builds requests from the parameters held in Parameters and passes the responses back to the
 * request context. TryExecuteQuery sends XML given directly, or loaded from a batch file, and
 * reports whether anything was sent. When nothing was sent, BuildPropertyTree takes the paired
 * property, value and type lists and builds a tree of named nodes. It renames "Ret" segments to
 * "Add" or "Mod" according to OperationMode and hands the XML of each top-level node to the
 * adapter. SendResponse writes the result either raw, through a batch status reader, or entry by
 * entry. SetParameters must run first, because every other method reads Parameters.
 */
using System;

namespace QuickBooksAdapter {
	/// <summary>
	/// Class representing the template metadata and corresponding business rules for doing a encode query request.
	/// </summary>
	internal class QbRequestProcessor : BaseRequestBuilder {
		/// <summary>
		/// Builds a query request based on the xml template provided and sends the request to QuickBooks.
		/// </summary>
		/// <param name="adapter">The supporting QuickBooks wrapper.</param>
		/// <returns>True if a query request is sent to QuickBooks, false otherwise.</returns>
		protected internal bool TryExecuteQuery(AddressRecord adapter) {
			bool isSent = false;

            // objectname and objecttype are set before either path is taken, so a raw query and a
            // later property-built request both carry them.
            adapter.O(Parameters.DZ("objectname"));
            adapter.u(Parameters.DZ("objecttype"));

			string rawXml = Parameters.DZ("rawxml");
			string file = Parameters.DZ("file");
			string type = "Query";
			// rawxml takes precedence. The file is read only when StringHelper2.No accepts rawxml
			// and rejects file. Only this batch path sets the type to "Batch" and adds
			// "WarningCodes=*".
			if (StringHelper2.No(rawXml) && !StringHelper2.No(file)) {
				rawXml = QbRequestProcessor.LoadBatchRequest(Parameters, file);
				type = "Batch";
				adapter.f("WarningCodes=*");
			}
			// When neither source yields non-empty XML, nothing is sent and false is returned.
			// QbAddRequestHandler then builds the request from properties instead.
			if (rawXml != null && !rawXml.Equals("")) {
				v(Parameters, adapter.q() + "Query", rawXml);
				if (!(adapter.x() == 1)) {
					adapter.g(rawXml);
				}

				VV(adapter, rawXml);

                // OutputRawResponse is read through StringHelper2.sT with a default of false, and
                // the result selects raw mode in SendResponse.
                this.SendResponse(Parameters, adapter, StringHelper2.sT(Parameters.DZ("OutputRawResponse"), false), type);

				isSent = true;
			}
			return isSent;
		}

		/// <summary>
		/// Set any add (property) or modify (propvalue) properties to the corresponding QuickBooks query name.
		/// </summary>
		/// <param name="adapter">Object representing a QuickBooks query and response</param>
        protected internal void BuildPropertyTree(AddressRecord adapter)
        {
            // property and propertyvalue entries are paired by index, so their counts must match.
            // propertytype may be shorter, and only entries whose index is below typeCount are
            // converted.
            int count = Parameters.DV("property");
            int valCount = Parameters.DV("propertyvalue");
            int typeCount = Parameters.DV("propertytype");
            if (count != valCount)
            {
                throw QueryErrorFactory.CreateBadRequest("500", "The count of property and propertyvalue doesn't match!");
            }

            // Every node is a PathList whose first entry is its name, followed by child nodes or,
            // at a leaf, the value. The root node is named "Root".
            PathList root = new PathList();
            root.Add("Root");
            for (int i = 0; i < count; i++)
            {
                string property = Parameters.yb("property", i);
                string val = StringHelper2.hN(Parameters.yb("propertyvalue", i));
                if (i < typeCount)
                {
                    val = ConvertValueByType(property, val, Parameters.yb("propertytype", i));
                }
                // In add mode, "CustomerRet_Name" becomes "CustomerAdd_Name", "LineRet#2_Qty"
                // becomes "LineAdd#2_Qty", and a trailing "CustomerRet" becomes "CustomerAdd".
                // PriceLevelPerItem paths only lose the "Ret" before "#".
                if (OperationMode() == 0)
                {
                    if (property.StartsWith("PriceLevelPerItem"))
                    {
                        property = property.Replace("Ret_", "Add_").Replace("Ret#", "#");
                    }
                    else
                    {
                        property = property.Replace("Ret_", "Add_").Replace("Ret#", "Add#");
                    }
                    if (property.EndsWith("Ret"))
                    {
                        property = StringHelper.g(property, 0, property.Length - 3) + "Add";
                    }
                }
                else if (OperationMode() == 1)
                {
                    // In mod mode, PriceLevelPerItem paths still get "Add_" rather than "Mod_". A
                    // mode other than 0 or 1 leaves the name unchanged.
                    if (property.StartsWith("PriceLevelPerItem"))
                    {
                        property = property.Replace("Ret_", "Add_").Replace("Ret#", "#");
                    }
                    else
                    {
                        property = property.Replace("Ret_", "Mod_").Replace("Ret#", "Mod#");
                    }
                    if (property.EndsWith("Ret"))
                    {
                        property = StringHelper.g(property, 0, property.Length - 3) + "Mod";
                    }
                }

                string[] parts = StringHelper2.KQ(property, "_");
                // Each entry of parts is one tree level below Root, in order, and the value is
                // stored under the last one.
                this.AddPropertyPath(root, parts, 0, val);
            }
            this.WriteNodeXml(adapter, root, 0);
        }

        protected internal string ConvertValueByType(string prop, string val, string t)
        {
            // Type names are compared without regard to case. An unrecognised type returns val
            // unchanged.
            if (t.ToUpper().Equals("DATE"))
            {
                // A value that StringHelper2.No accepts, or one already shaped like NNNN-NN-NN
                // (length 10, dashes at 4 and 7), is kept as is. Anything else goes through
                // DateParser, and a failed parse keeps the original text.
                if (!(StringHelper2.No(val) || (val.Length == 10 && val.IndexOf('-') == 4 && val.LastIndexOf('-') == 7)))
                {
                    try
                    {
                        val = DateParser.f(val, false, true).yw("yyyy-MM-dd");
                    }
                    catch (Exception)
                    {
                        //Do Nothing
                    }
                }
            }
            else if (t.ToUpper().Equals("DOUBLE"))
            {
                val = BaseRequestBuilder.fB(val, 5);
            }
            else if (t.ToUpper().Equals("BOOLEAN"))
            {
                // The result is always exactly "true" or "false", whatever the input.
                if (StringHelper2.sT(val, false))
                {
                    val = "true";
                }
                else
                {
                    val = "false";
                }
            }
            else if (t.ToUpper().Equals("AGGREGATE"))
            {
                // The "#n" suffix is dropped, so prop "LineRet#3" searches for "<LineRet>". When
                // both tags are found, only the content between them is kept; prop.Length + 2
                // skips the "<" and ">". Nested "Ret>" tags are then renamed the same way as
                // property paths.
                int date = prop.IndexOf("#");
                if (date > -1)
                {
                    prop = StringHelper.g(prop, 0, date);
                }

                int startIndex = val.IndexOf("<" + prop + ">");
                int endIndex = val.IndexOf("</" + prop + ">");
                if (startIndex > -1 && endIndex > -1)
                {
                    val = StringHelper.g(val, startIndex + prop.Length + 2, endIndex);
                }

                if (OperationMode() == 0)
                {
                    val = val.Replace("Ret>", "Add>");
                }
                else if (OperationMode() == 1)
                {
                    val = val.Replace("Ret>", "Mod>");
                }
            }
            return val;
        }

        private string WriteNodeXml(AddressRecord adapter, PathList item, int depth)
        {
            // Depth 0 is Root, and depth 1 nodes emit only their children with no tag of their
            // own. From depth 2 on, each node wraps its content in its name, with any "#" suffix
            // removed. For example, a tree Root → CustomerAdd → Name holding "A" gives
            // "<Name>A</Name>" under the key "CustomerAdd".
            QbXmlBuffer sb = new QbXmlBuffer();
            string target = (string)item.q(0);
            int index = target.IndexOf("#");
            // The index > 0 test means a "#" at position 0 is not stripped. "Line#2" gives the tag
            // "Line".
            if (index > 0)
            {
                target = StringHelper.g(target, 0, index);
            }
            if (depth > 1)
            {
                sb.wX("<");
                sb.wX(target);
                sb.wX(">");
            }
            for (int i = 1; i < item.x(); i++)
            {
                // At Root, each child gets a fresh buffer, so each top-level entry is passed to
                // adapter.J on its own instead of building up across children.
                if(depth == 0) {
                    sb = new QbXmlBuffer();
                }
                if (item.q(i) is PathList)
                {
                    sb.wX(this.WriteNodeXml(adapter, (PathList)item.q(i), depth + 1));
                }
                else
                {
                    sb.wX(item.q(i));
                }
                if (depth == 0)
                {
                    // Root's children are always PathList nodes added by AddPropertyPath, so this
                    // cast holds.
                    string key = (string)((PathList)item.q(i)).q(0);
                    index = key.IndexOf("#");
                    if (index > 0)
                    {
                        key = StringHelper.g(key, 0, index);
                    }
                    adapter.J(key, sb.ToString());
                }
            }
            if (depth > 1)
            {
                sb.wX("</");
                sb.wX(target);
                sb.wX(">");
            }

            return sb.ToString();
        }

        private void AddPropertyPath(PathList tree, string[] parts, int index, string val)
        {
            string target = parts[index];
            PathList node;
            int found = this.FindChildIndex(tree, target);
            // found > 0 because position 0 holds the node's own name. A result of 0 therefore
            // means no child matched.
            if (found > 0)
            {
                node = (PathList)tree.q(found);
            }
            else
            {
                node = new PathList();
                node.Add(target);

                // A new numbered node such as "Line#2" is inserted right after the last sibling
                // whose name starts with "Line#", which keeps numbered siblings together. When
                // there is none, FindChildIndex gives 0, found becomes 1, and the node is appended
                // instead.
                int subSep = target.IndexOf("#");
                if (subSep > 0)
                {
                    string refTarget = StringHelper.g(target, 0, subSep);
                    found = this.FindChildIndex(tree, refTarget + "#") + 1;
                }

                // At the last part, the new node takes the value as a leaf and recursion stops.
                // Otherwise the node is placed in the tree and recursion continues one level down.
                // This also happens through an existing node when one is found.
                if (index == parts.Length - 1)
                {
                    node.Add(val);
                    if (found > 1)
                    {
                        tree.l(found, node);
                    }
                    else
                    {
                        tree.Add(node);
                    }
                    return;
                }

                if (found > 1)
                {
                    tree.l(found, node);
                }
                else
                {
                    tree.Add(node);
                }
            }
            AddPropertyPath(node, parts, index + 1, val);
        }

        private int FindChildIndex(PathList tree, string target)
        {
            // Scans from the last child down to 1, so the latest match wins. A target ending in
            // "#" matches any name with that prefix; any other target needs an exact match.
            // Returns 0 when nothing matches.
            for (int i = tree.x() - 1; i > 0; i--)
            {
                if (tree.q(i) is PathList)
                {
                    PathList node = (PathList)tree.q(i);
                    if (node.x() > 0)
                    {
                        string key = (string)node.q(0);
                        if ((target.EndsWith("#") && key.StartsWith(target)) || key.Equals(target))
                        {
                            return i;
                        }
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Returns the output XML attributes and sub-tags.
        /// </summary>
        /// <param name="aV">The outgoing EM message</param>
        /// <param name="response">The response returned from QuickBooks, can be null</param>
        protected internal void SendResponse(RequestContext aV, AddressRecord response, bool raw, string requestType)
        {
            this.Y(aV, response.f() + requestType, response.v());

            // In raw mode, only RawXMLResponse is written, and the method returns without parsing.
            if (raw)
            {
                aV.yw("RawXMLResponse", response.v());
                aV.FI();
                return;
            }

            // Batch responses go to a ResponseStatusReader. Any other request type reads each
            // entry response.h(i) separately and skips the ones StringHelper2.No accepts.
            if (!StringHelper2.No(requestType) && requestType.Equals("Batch"))
            {
                var source = new ResponseReader();
                source.yQ(false);
                source.yy(new ResponseStatusReader(aV, source));
                source.yZ(response.v());
            }
            else
            {
                ResponseReader source = new ResponseReader();
                source.yQ(true);
                source.yF($"CacheContent=true");
                for (int i = 0; i < response.s(); i++)
                {
                    if (!StringHelper2.No(response.h(i)))
                    {
                        source.yZ(response.h(i));
                        source.yb("/");
                        q(aV, source, "/" + source.n());
                        aV.FI();
                    }
                }
            }
        }

        private static string LoadBatchRequest(RequestContext pri, string fileName)
        {
            string xml = StringHelper2.u(fileName);
            // onError is adjusted only when continueOnError is supplied. Its value, read with a
            // default of true, selects the wanted mode.
            if (!StringHelper2.No(pri.DZ("continueOnError")))
            {
                bool error = StringHelper2.sT(pri.DZ("continueOnError"), true);
                int qbNode = xml.IndexOf("<QBXMLMsgsRq");
                int onErrorIndex = xml.IndexOf("onError=");
                if (onErrorIndex > -1)
                {
                    bool continueError = xml.IndexOf("onError=\"continueOnError\"") > -1;
                    bool stopError = xml.IndexOf("onError=\"stopOnError\"") > -1;
                    // The file is rewritten only when its current setting conflicts with the
                    // wanted one. j starts 9 characters past onErrorIndex, which is the length of
                    // onError=", and stops at the closing quote. The value is replaced there and
                    // the rest is kept from that quote onward.
                    if ((error && stopError) || (!error && continueError))
                    {
                        for (int j = onErrorIndex + 9; j < xml.Length; j++)
                        {
                            if (xml[j] == '"')
                            {
                                xml = StringHelper.g(xml, 0, onErrorIndex) + "onError=\"" + (error ? "continueOnError" : "stopOnError") + StringHelper.g(xml, j);
                                break;
                            }
                        }
                    }
                }
                else if (error && qbNode > -1)
                {
                    xml = StringHelper.g(xml, 0, qbNode + 12) + " onError=\"" + (error ? "continueOnError" : "stopOnError") + "\" " + StringHelper.g(xml, qbNode + 12);
                }
            }

            return xml;
        }

        /// <summary>
        /// The event containing all request and module parameters.
        /// </summary>
        protected internal RequestContext Parameters = null;

        /// <summary>
        /// Sets the event containing all request and module parameters.
        /// </summary>
        /// <param name="pri">The event containing all request and module parameters.</param>
        protected internal void SetParameters(RequestContext pri)
        {
			// Parameters starts as null, so this must be called before TryExecuteQuery or
			// BuildPropertyTree, which both read it.
			Parameters = pri;
		}
	}
}
