using System;

namespace QueryRewriting
{
    internal class CachedExplainPlan : ExplainTracer
    {
        public CachedExplainPlan(int mode, string name, bool capture) : base(mode, name, capture) { }

        public override string GetTraceText()
        {
            OperationNode node;
            string html;

            // Reading the current node and rendering it both happen under one hold of SyncRoot, so
            // the markup is built from the node as it stood when it was read, and the optional
            // write to SessionName is done before the lock is released.
            lock (SyncRoot) {
                node = CurrentNode();
                html = PlanHtmlWriter.BuildDocument(node);

                // The extra output step runs only when StringUtil.uu is false for SessionName;
                // otherwise the rendered markup is simply returned.
                if (!StringUtil.uu(SessionName)) {
                    // Any exception from the two StringUtil calls is swallowed, so a failed write
                    // never prevents the caller from receiving the rendered markup.
                    try {
                        StringUtil.GT(SessionName);
                        StringUtil.L(html, SessionName, false);
                    } catch (Exception) {
                        // Ignore write errors
                    }
                }

                // The same string is returned whether or not the write ran or failed.
                return html;
            }
        }

        public sealed class PlanHtmlWriter
        {
            /// <summary>
            /// Classifies the node by its operation text
            /// into one of the styled node kinds.
            /// </summary>
            private static string GetNodeKind(OperationNode node)
            {
                // A null operation is replaced by an empty string before StringUtil.Gn is called,
                // so Gn never receives null here.
                string text = node.operation == null ? "" : StringUtil.Gn(node.operation);

                if (StringUtil.uu(text)) return "info";

                // The checks run in a fixed order and the first match wins, so the order decides
                // the kind of text that fits several groups: "pushing join" becomes "push" rather
                // than "client", and "join input" becomes "client" rather than "input".
                if (text.IndexOf("pushing") >= 0 || text.IndexOf("push down") >= 0)
                    return "push";

                if (text.IndexOf("evaluation") >= 0 ||
                    text.IndexOf("evaluate") >= 0)
                    return "eval";

                // Each group is a plain substring test with IndexOf, so a match anywhere in the
                // text counts, including inside a longer word.
                if (text.IndexOf("sort") >= 0 || text.IndexOf("group") >= 0 ||
                    text.IndexOf("slice") >= 0 || text.IndexOf("slicing") >= 0 ||
                    text.IndexOf("join") >= 0 || text.IndexOf("aggregate") >= 0)
                    return "client";

                if (text.IndexOf("input") >= 0 || text.IndexOf("subquery") >= 0 ||
                    text.IndexOf("execute") >= 0 ||
                    text.IndexOf("entering execmodel") >= 0 ||
                    text.IndexOf("prepare to execute") >= 0)
                    return "input";

                // Text that matches none of the groups falls back to "info", which is also the
                // result when StringUtil.uu holds for the text, so every node gets one of five
                // kinds, each with its own style rule in WriteHead.
                return "info";
            }

            /// <summary>
            /// Returns a single-letter icon for the node.
            /// </summary>
            private static string GetIcon(OperationNode node, string kind)
            {
                // The text is derived the same way as in GetNodeKind, so icon and kind are judged
                // on the same string.
                string text = node.operation == null ? "" : StringUtil.Gn(node.operation);

                // Operation-specific icons
                if (text.IndexOf("subquery") >= 0)   return "S";
                // "slic" matches both "slice" and "slicing" with one test.
                if (text.IndexOf("slic") >= 0)       return "H";
                if (text.IndexOf("join") >= 0)       return "J";
                // The operation tests come before the kind fallback and override it: a node of
                // kind "push" whose text contains "join" shows "J", not "P", and "subquery join"
                // shows "S" because subquery is tested first.
                if (text.IndexOf("sort") >= 0 || text.IndexOf("group") >= 0) return "G";
                if (text.IndexOf("result") >= 0)      return "R";

                // Fallback to type
                if ("eval".Equals(kind))   return "E";
                if ("push".Equals(kind))   return "P";
                if ("input".Equals(kind))  return "Q";
                if ("client".Equals(kind)) return "C";
                return "*";
            }

            private static string GetTitle(OperationNode node)
            {
                // When StringUtil.uu holds for the operation, the title falls back to the literal
                // "op" so the title element is never left blank by this method.
                return StringUtil.uu(node.operation) ? "op" : node.operation;
            }

            private static string GetBadge(OperationNode node)
            {
                // Produces "Op #" followed by the id, for example id 7 gives "Op #7"; otherwise an
                // empty string, and WriteNode omits the badge element when uu holds for the
                // returned value.
                return StringUtil.uu(node.id) ? "" : "Op #" + node.id;
            }

            private static string Encode(string text)
            {
                // Null is turned into an empty string before StringUtil.uW, so callers may pass
                // absent node fields directly; every node-supplied string in WriteNode and
                // WriteSlices goes through this method before being written.
                return StringUtil.uW(text == null ? "" : text);
            }

            /// <summary>
            /// Emits a compact color-key summary bar below the
            /// execution flow, giving users an at-a-glance legend.
            /// </summary>
            private static void WriteSummaryBar(TextBuilder s)
            {
                // The legend has four entries matching the dot-input, dot-eval, dot-push and
                // dot-client rules in WriteHead; the "info" kind has no legend entry.
                s.ZT("<div class=\"summary-bar\">\n");
                s.ZT("  <div class=\"summary-item\"><div class=\"summary-dot dot-input\"></div> Input Query</div>\n");
                s.ZT("  <div class=\"summary-item\"><div class=\"summary-dot dot-eval\"></div> Evaluation</div>\n");
                s.ZT("  <div class=\"summary-item\"><div class=\"summary-dot dot-push\"></div> Pushed to Server</div>\n");
                s.ZT("  <div class=\"summary-item\"><div class=\"summary-dot dot-client\"></div> Client-Side</div>\n");
                s.ZT("</div>\n");
            }

            // ----------------------------------------------------------
            // HTML / CSS / JS building blocks (vertical flow)
            // ----------------------------------------------------------

            private static void WriteHead(TextBuilder s)
            {
                // Every class name written by WriteNode, WriteSlices and WriteSummaryBar needs a
                // matching rule here; the node rules are keyed as "node-" plus the kind from
                // GetNodeKind, so adding a kind there means adding a block here.
                s.ZT("<!DOCTYPE html>\n");
                s.ZT("<html lang=\"en\"><head><meta charset=\"UTF-8\"><title>EXPLAIN Query Plan</title>\n");
                s.ZT("<style>\n");
                s.ZT("* { box-sizing: border-box; margin: 0; padding: 0; }\n");
                s.ZT("body { font-family: 'Segoe UI', system-ui, -apple-system, sans-serif; background: #1a1a2e; color: #e0e0e0; padding: 32px; min-height: 100vh; }\n");
                s.ZT("h1 { font-size: 18px; font-weight: 600; color: #8892b0; margin-bottom: 24px; letter-spacing: 0.5px; }\n");

                // Plan container
                s.ZT(".plan { display: flex; flex-direction: column; align-items: center; gap: 0; }\n");

                // Connectors
                s.ZT(".connector { display: flex; flex-direction: column; align-items: center; gap: 0; }\n");
                // The pseudo-element below draws the arrowhead at the bottom of the vertical line
                // placed between a node and each of its children.
                s.ZT(".arrow-down { width: 2px; height: 28px; background: #4a5568; position: relative; }\n");
                s.ZT(".arrow-down::after { content: ''; position: absolute; bottom: -6px; left: 50%; transform: translateX(-50%); border-left: 6px solid transparent; border-right: 6px solid transparent; border-top: 7px solid #4a5568; }\n");

                // Node base
                s.ZT(".node { border-radius: 8px; padding: 16px 20px; min-width: 480px; max-width: 720px; position: relative; }\n");
                s.ZT(".node-header { display: flex; align-items: center; gap: 10px; margin-bottom: 8px; }\n");
                s.ZT(".node-icon { width: 28px; height: 28px; border-radius: 6px; display: flex; align-items: center; justify-content: center; font-size: 14px; flex-shrink: 0; }\n");
                s.ZT(".node-title { font-size: 14px; font-weight: 600; }\n");
                s.ZT(".node-badge { font-size: 10px; padding: 2px 8px; border-radius: 10px; font-weight: 600; margin-left: auto; white-space: nowrap; }\n");
                s.ZT(".node-sql { font-family: 'Cascadia Code', 'Fira Code', 'Consolas', monospace; font-size: 12px; line-height: 1.6; padding: 10px 14px; border-radius: 6px; margin-top: 8px; overflow-x: auto; white-space: pre-wrap; word-break: break-word; }\n");
                s.ZT(".node-detail { font-size: 12px; margin-top: 6px; line-height: 1.5; }\n");
                s.ZT(".node-metrics { margin-top: 8px; display: flex; gap: 8px; flex-wrap: wrap; }\n");
                s.ZT(".metric-pill { font-size: 10px; letter-spacing: 0.3px; text-transform: uppercase; padding: 3px 8px; border-radius: 10px; border: 1px solid rgba(255,255,255,0.18); background: rgba(255,255,255,0.06); color: #d0d8ec; white-space: nowrap; }\n");

                // Input Query node
                s.ZT(".node-input { background: #16213e; border: 1.5px solid #2a4a7f; }\n");
                s.ZT(".node-input .node-icon { background: #2a4a7f; color: #7eb8ff; }\n");
                s.ZT(".node-input .node-title { color: #7eb8ff; }\n");
                s.ZT(".node-input .node-sql { background: #0d1a33; color: #a8cfff; }\n");
                s.ZT(".node-input .node-badge { background: #2a4a7f33; color: #7eb8ff; border: 1px solid #2a4a7f; }\n");

                // Evaluation node
                s.ZT(".node-eval { background: #1e1a2e; border: 1.5px solid #5b4a8a; }\n");
                s.ZT(".node-eval .node-icon { background: #5b4a8a; color: #c4b5fd; }\n");
                s.ZT(".node-eval .node-title { color: #c4b5fd; }\n");
                s.ZT(".node-eval .node-sql { background: #150f24; color: #c4b5fd; }\n");
                s.ZT(".node-eval .node-badge { background: #5b4a8a33; color: #c4b5fd; border: 1px solid #5b4a8a; }\n");

                // Push node
                s.ZT(".node-push { background: #0f2922; border: 1.5px solid #1a6b4a; }\n");
                s.ZT(".node-push .node-icon { background: #1a6b4a; color: #6ee7a8; }\n");
                s.ZT(".node-push .node-title { color: #6ee7a8; }\n");
                s.ZT(".node-push .node-sql { background: #0a1f19; color: #a3e8c4; }\n");
                s.ZT(".node-push .node-badge { background: #1a6b4a33; color: #6ee7a8; border: 1px solid #1a6b4a; }\n");

                // Client node
                s.ZT(".node-client { background: #2a1a0f; border: 1.5px solid #8b5e34; }\n");
                s.ZT(".node-client .node-icon { background: #8b5e34; color: #fbbf6e; }\n");
                s.ZT(".node-client .node-title { color: #fbbf6e; }\n");
                s.ZT(".node-client .node-sql { background: #1f150a; color: #f0d6a8; }\n");
                s.ZT(".node-client .node-badge { background: #8b5e3433; color: #fbbf6e; border: 1px solid #8b5e34; }\n");

                // Info node
                s.ZT(".node-info { background: #1a1f2e; border: 1.5px solid #3a4560; }\n");
                s.ZT(".node-info .node-icon { background: #3a4560; color: #8892b0; }\n");
                s.ZT(".node-info .node-title { color: #8892b0; }\n");
                s.ZT(".node-info .node-sql { background: #141825; color: #8892b0; }\n");
                s.ZT(".node-info .node-badge { background: #3a456033; color: #8892b0; border: 1px solid #3a4560; }\n");

                // Unsupported tags
                s.ZT(".unsupported-list { margin-top: 8px; }\n");
                s.ZT(".unsupported-group { margin-bottom: 8px; }\n");
                s.ZT(".unsupported-group-title { font-size: 11px; font-weight: 600; text-transform: uppercase; letter-spacing: 0.5px; margin-bottom: 4px; }\n");
                s.ZT(".unsupported-tag { display: inline-block; font-family: 'Cascadia Code', 'Fira Code', 'Consolas', monospace; font-size: 11px; padding: 3px 8px; border-radius: 4px; margin: 2px 4px 2px 0; }\n");
                s.ZT(".tag-where { background: #3b2a1a; color: #f0c674; border: 1px solid #6b4e2a; }\n");
                s.ZT(".group-label-where { color: #f0c674; }\n");

                // Slice viewer (TabControl-style tabbed SQL slice preview)
                s.ZT(".slice-viewer { margin-top: 10px; width: 100%; }\n");
                s.ZT(".slice-tabs { display: flex; gap: 2px; flex-wrap: wrap; margin-bottom: 0; }\n");
                s.ZT(".slice-tab { ");
                s.ZT("background: transparent; border: 1px solid #5a3a1a; border-bottom: none; ");
                s.ZT("border-radius: 4px 4px 0 0; padding: 4px 10px; color: #8b5e34; ");
                s.ZT("font-family: 'Cascadia Code', 'Fira Code', 'Consolas', monospace; font-size: 10px; cursor: pointer; ");
                s.ZT("}\n");
                s.ZT(".slice-tab.active { background: #1f150a; color: #fbbf6e; border-color: #8b5e34; }\n");
                // Panels are hidden unless they also carry the active class, so only the panel
                // marked active by WriteSlices, or later by the footer script, is visible.
                s.ZT(".slice-panel { display: none; ");
                s.ZT("font-family: 'Cascadia Code', 'Fira Code', 'Consolas', monospace; font-size: 12px; line-height: 1.6; ");
                s.ZT("padding: 10px 14px; border-radius: 0 6px 6px 6px; background: #1f150a; color: #f0d6a8; ");
                s.ZT("border: 1px solid #8b5e34; white-space: pre-wrap; word-break: break-word; overflow-x: auto; }\n");
                s.ZT(".slice-panel.active { display: block; }\n");

                // Summary bar
                s.ZT(".summary-bar { display: flex; gap: 16px; margin-top: 32px; padding: 14px 20px; background: #16213e; border: 1px solid #2a3a5e; border-radius: 8px; min-width: 480px; max-width: 720px; justify-content: center; flex-wrap: wrap; }\n");
                s.ZT(".summary-item { display: flex; align-items: center; gap: 6px; font-size: 12px; }\n");
                s.ZT(".summary-dot { width: 10px; height: 10px; border-radius: 50%; }\n");
                s.ZT(".dot-input { background: #7eb8ff; }\n");
                s.ZT(".dot-eval { background: #c4b5fd; }\n");
                s.ZT(".dot-push { background: #6ee7a8; }\n");
                s.ZT(".dot-client { background: #fbbf6e; }\n");

                s.ZT("</style></head><body>\n");
            }

            private static void WriteFooter(TextBuilder s)
            {
                // One click listener on the whole document serves every slice viewer in the page,
                // however many nodes have slices.
                s.ZT("<script>\n");
                s.ZT("document.addEventListener('click', function(e){\n");
                s.ZT("  if (!e.target.classList.contains('slice-tab')) return;\n");
                // closest limits the switch to the viewer containing the clicked tab, so tabs in
                // one node do not change panels in another.
                s.ZT("  var viewer = e.target.closest('.slice-viewer');\n");
                s.ZT("  var tabs = viewer.querySelectorAll('.slice-tab');\n");
                s.ZT("  var panels = viewer.querySelectorAll('.slice-panel');\n");
                // Tabs and panels are paired by position, so WriteSlices must emit them in the
                // same order and in equal numbers for a click on the third tab to show the third
                // panel.
                s.ZT("  var idx = Array.prototype.indexOf.call(tabs, e.target);\n");
                s.ZT("  tabs.forEach(function(t,i){ t.classList.toggle('active', i===idx); });\n");
                s.ZT("  panels.forEach(function(p,i){ p.classList.toggle('active', i===idx); });\n");
                s.ZT("});\n");
                s.ZT("</script>\n");
                s.ZT("</body></html>\n");
            }

            /// <summary>
            /// Renders a vertical flow layout with top-down connectors,
            /// followed by a colour legend.
            /// </summary>
            public static string BuildDocument(OperationNode root)
            {
                TextBuilder s = new TextBuilder();
                // The order of steps fixes the page layout: head and styles, heading, an open plan
                // container, the node flow, the legend, the container close, then the script and
                // closing tags.
                WriteHead(s);

                s.ZT("<h1>EXPLAIN QUERY PLAN</h1>").ZT("\n");
                s.ZT("<div class=\"plan\">").ZT("\n");

                // With a null root the page still renders, holding only the heading and the
                // legend.
                if (root != null)
                {
                    WriteNode(s, root, true);
                }

                // The legend is written inside the plan container, so it is laid out as the last
                // item of the same centred column as the nodes.
                WriteSummaryBar(s);

                s.ZT("</div>").ZT("\n");
                WriteFooter(s);
                return s.ToString();
            }

            /// <summary>
            /// Emits a single node and its children, with a vertical
            /// arrow-down connector between root and each child.
            /// </summary>
            private static void WriteNode(TextBuilder s, OperationNode node, bool isRoot)
            {
                // The kind is computed once and passed to GetIcon so the icon fallback and the CSS
                // class come from the same classification.
                string kind = GetNodeKind(node);
                string icon = GetIcon(node, kind);

                // The class becomes for example "node node-push", which selects the matching
                // colour block from WriteHead.
                s.ZT("<div class=\"node node-").ZT(kind).ZT("\">").ZT("\n");
                s.ZT("  <div class=\"node-header\">").ZT("\n");
                s.ZT("    <div class=\"node-icon\">").ZT(Encode(icon)).ZT("</div>").ZT("\n");
                s.ZT("    <div class=\"node-title\">").ZT(Encode(GetTitle(node))).ZT("</div>").ZT("\n");

                string badge = GetBadge(node);
                if (!StringUtil.uu(badge))
                    s.ZT("    <div class=\"node-badge\">").ZT(Encode(badge)).ZT("</div>").ZT("\n");

                s.ZT("  </div>").ZT("\n");

                // Optional sections are emitted in a fixed order: pushing level, parameters,
                // actions, warnings, exception, metrics, unsupported items, source, then slices;
                // each is skipped when its field holds nothing.
                if (!StringUtil.uu(node.pushingLevel))
                    s.ZT("  <div class=\"node-detail\">").ZT(Encode("Pushing_Level")).ZT(": ").ZT(Encode(node.pushingLevel)).ZT("</div>").ZT("\n");

                // Parameters, actions and warnings each produce one detail line per entry, in list
                // order, with no heading between the three lists.
                for (int index = 0; index < node.parameters.lK(); index++)
                    s.ZT("  <div class=\"node-detail\">").ZT(Encode(node.parameters.RX(index))).ZT("</div>").ZT("\n");

                for (int index = 0; index < node.actions.lK(); index++)
                    s.ZT("  <div class=\"node-detail\">").ZT(Encode(node.actions.RX(index))).ZT("</div>").ZT("\n");

                for (int index = 0; index < node.warnings.lK(); index++)
                    s.ZT("  <div class=\"node-detail\">").ZT(Encode(node.warnings.RX(index))).ZT("</div>").ZT("\n");

                // The exception line is keyed on the message alone; the type is still written in
                // parentheses and Encode turns a null type into an empty string.
                if (!StringUtil.uu(node.exceptionMessage))
                    s.ZT("  <div class=\"node-detail\">").ZT(Encode("exception")).ZT(" (").ZT(Encode(node.exceptionType)).ZT("): ").ZT(Encode(node.exceptionMessage)).ZT("</div>").ZT("\n");

                // The metrics container is written only when at least one of the two values is
                // present, so no empty pill row appears.
                if (!StringUtil.uu(node.executionTime) || !StringUtil.uu(node.impact))
                {
                    s.ZT("  <div class=\"node-metrics\">").ZT("\n");
                    if (!StringUtil.uu(node.executionTime))
                        s.ZT("    <span class=\"metric-pill\">Execution: ").ZT(Encode(node.executionTime)).ZT(" ms</span>").ZT("\n");
                    if (!StringUtil.uu(node.impact))
                        s.ZT("    <span class=\"metric-pill\">Impact: ").ZT(Encode(node.impact)).ZT("</span>").ZT("\n");
                    s.ZT("  </div>").ZT("\n");
                }

                // The unsupported block is written only when ValueList.D is false for elements;
                // every entry gets a tag under a single "Unsupported" heading.
                if (!node.elements.D())
                {
                    s.ZT("  <div class=\"unsupported-list\">").ZT("\n");
                    s.ZT("    <div class=\"unsupported-group\">").ZT("\n");
                    s.ZT("      <div class=\"unsupported-group-title group-label-where\">Unsupported</div>").ZT("\n");
                    for (int index = 0; index < node.elements.lK(); index++)
                        s.ZT("      <span class=\"unsupported-tag tag-where\">").ZT(Encode(node.elements.RX(index))).ZT("</span>").ZT("\n");
                    s.ZT("    </div>").ZT("\n");
                    s.ZT("  </div>").ZT("\n");
                }

                if (!StringUtil.uu(node.source))
                    s.ZT("  <div class=\"node-sql\">").ZT(Encode(node.source)).ZT("</div>").ZT("\n");

                // Slices are written last inside the node box, below the source, and only when D
                // is false for the list.
                if (!node.slices.D()) WriteSlices(s, node.slices);

                // The node box is closed before its children are written, so children become
                // siblings in the plan column rather than nested boxes.
                s.ZT("</div>").ZT("\n");

                ValueList<OperationNode> children = node.children;
                // Traversal is depth-first in order: a root with children A and B, where A has
                // child A1, renders as root, arrow, A, arrow, A1, arrow, B, so each subtree is
                // finished before the next sibling begins and recursion depth equals tree depth.
                for (int index = 0; index < children.lK(); index++)
                {
                    // A connector precedes every child, including each later sibling, so the
                    // arrows show reading order rather than the exact parent of each node.
                    s.ZT("<div class=\"connector\"><div class=\"arrow-down\"></div></div>").ZT("\n");
                    WriteNode(s, children.RX(index), false);
                }
            }

            private static void WriteSlices(TextBuilder s, ValueList<string> slices)
            {
                // Tabs and panels are written in two passes over the same list, which keeps their
                // counts and order equal as the footer script's index pairing requires.
                s.ZT("  <div class=\"slice-viewer\">").ZT("\n");
                s.ZT("    <div class=\"slice-tabs\">").ZT("\n");
                for (int index = 0; index < slices.lK(); index++)
                    s.ZT("      <button class=\"slice-tab").ZT(index == 0 ? " active" : "")
                        .ZT("\">Slice ").ZT(StringUtil.Gs(index)).ZT("</button>").ZT("\n");
                s.ZT("    </div>").ZT("\n");
                for (int index = 0; index < slices.lK(); index++)
                    s.ZT("    <div class=\"slice-panel").ZT(index == 0 ? " active" : "").ZT("\">")
                        .ZT(Encode(slices.RX(index))).ZT("</div>").ZT("\n");
                s.ZT("  </div>").ZT("\n");
            }
        }
    }
}
