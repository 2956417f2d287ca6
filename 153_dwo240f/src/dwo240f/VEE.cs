/*
 * Holds two groups of helpers for requests built from a statement. For upsert queries, n builds a
 * VEr mapper from the statement and table, can write its query parameters and headers onto the
 * item, then fills URI placeholders and clears the mapper; d and v lead into n. t and o put values
 * into the item's JSON data attribute at given paths. When no ancestor of a path exists yet,
 * MergeJson appends the new fragment to the body text. Otherwise MergeOne or MergeAll walks the
 * parsed body and hands every kept node plus the new ones to OD.
 */
using System;
using MelmeTro;

namespace dwo240f {
    internal class VEE { 
        /// <summary>
        /// Passes a null URI list, so n fills placeholders in the item's own uri attributes.
        /// </summary>
        public static void d(gZr query, XM table, MelmeTro.RSBItem item) {
            n(query, table, item, (gEA<string>)null);
        }

        public static void n(gZr query, XM table, MelmeTro.RSBItem item, gEA<string> uris) {
            gZh statement;
            VEr mapper;
            // Any other query type, or a null argument, leaves the item untouched without an
            // exception.
            if (query != null && table != null && item != null && query.U() == Dsf.Upsert) {
                // The VEr constructor runs in both branches, so criteria mapping, default values,
                // reflected elements and selectedcolumns handling happen either way; the else
                // branch, taken when LA.LS accepts SuppressFilter, only skips m and Q, which write
                // query parameters and headers.
                if (!LA.LS(item.GetAttr("SuppressFilter"), false)) {
                    statement = (gZh) query.x();
                    mapper = new VEr(statement, table, Dsf.Upsert, item);
                    mapper.m(item);
                    mapper.Q(item);
                    // A null list means l fills the placeholders in the item's uri attributes;
                    // otherwise WP rewrites the given list entry by entry.
                    if (uris == null) {
                        mapper.l(item, table);
                    }
                    else {
                        mapper.WP(uris, item, table);
                    }
                    // IT empties the collected parameters, headers, URI values and reflected
                    // elements after they have been written.
                    mapper.IT();
                } 
                else {
                    statement = (gZh) query.x();
                    mapper = new VEr(statement, table, Dsf.Upsert, item);
                    if (uris == null) {
                        mapper.l(item, table);
                    }
                    else {
                        mapper.WP(uris, item, table);
                    }
                    mapper.IT();
                }
            }
        }

        public static void v(MelmeTro.RSBContext context, XM table, MelmeTro.RSBItem item) {
            gZr query;
            if (context == null) {
                throw new MelmeTro.RSBException("HttpAdoUtils", "RSBContext does not contain the SQl statement");
            }
            
            // Only a null context raises an exception; any exception from the query lookup, the
            // cast to gZr or d itself is caught and dropped, so the item keeps whatever changes
            // were made before the failure.
            try {
                query = (gZr) context.GetObject("query");
                d(query, table, item);
            } catch (Exception) {
            }
        }

        /// <summary>
        /// Joins a JSON fragment onto an existing body as text. An empty body is replaced by
        /// addition. Otherwise the JqD.Q result of body from 0 to the index of its last '}' is
        /// trimmed and gets a comma unless it ends with '{'. That comma rule keeps an empty object
        /// from getting a leading comma. JqD.H(addition, 1) is then appended.
        /// </summary>
        private static string MergeJson(string body, string addition) {
            string result;
            if (body.Equals("")) {
                body = addition;
            }
            else {
                string head = JqD.Q(body, 0, body.LastIndexOf("}")).Trim();
                body = head + (head.EndsWith("{") ? "" : ",") + JqD.H(addition, 1);
            }

            result = body;
            return result;
        }

        /// <summary>
        /// Maps the parser's node type codes to WB constants for OD: 0, 1, 6 and any unknown code
        /// give WB.U, while 2 to 5 each have their own constant.
        /// </summary>
        private static int ToValueType(int nodeType) {
            int valueType;
            switch (nodeType) {
                case 0:
                case 1:
                case 6:
                    valueType = WB.U;
                    break;
                case 2:
                    valueType = WB.O;
                    break;
                case 3:
                    valueType = WB.M;
                    break;
                case 4:
                    valueType = WB.x;
                    break;
                case 5:
                    valueType = WB.T;
                    break;
                default:
                    valueType = WB.U;
                    break;
            }

            return valueType;
        }

        /// <summary>
        /// Rewrites each /[n] step of a path into the bracket form [n-1] through LA.ot, dropping
        /// the slash before the bracket. The number is LA.LQ of the token's characters between
        /// positions 2 and Length-1, minus one; with 3 read from /[3], that token becomes [2]. A
        /// token whose rewrite throws RSBException stays as it was.
        /// </summary>
        private static string ToZeroBasedIndexes(string path) {
            string format = "[{0}]";
            System.Text.RegularExpressions.Regex pattern = new System.Text.RegularExpressions.Regex("(\\/\\[[0-9]+\\])");
            string token;
            string result;
            
            foreach (System.Text.RegularExpressions.Match item in pattern.Matches(path)) {
                token = item.ToString();
                
                try {
                    path = LA.ot(path, token, string.Format(format, (LA.LQ(JqD.Q(token, 2, token.Length - 1), 0) - 1)));
                }
                catch (MelmeTro.RSBException) {
                }
            }

            result = path;
            return result;
        }

        /// <summary>
        /// True when target is path itself or lies under it as a /child or an [index] step;
        /// /json/a/[1] and /json/a/b lie under /json/a, but /json/ab does not.
        /// </summary>
        private static bool IsOnTargetPath(string target, string path) {
            return target.Equals(path) || target.StartsWith(path + "/") || target.StartsWith(path + "[");
        }

        /// <summary>
        /// Collects the part of a parsed body that MergeAll keeps. A node on the way to any target
        /// is descended into rather than kept, and every other node met is appended whole to paths,
        /// values and types. A target node that is neither type 0 nor type 1 has no children to
        /// visit, so its old value is dropped. An existing type 0 or 1 node at a target still has
        /// its children kept.
        /// </summary>
        private static void CollectNodes(Dr json, string path, JAM<string> paths, JAM<string> values, JAM<int> types, JAM<string> targets) {
            json.C(path);
            int nodeType = json.I();
            bool isParent = false;
            string target;
            string format;
            int count;
            int index;
            string text;
            // A node is descended into as soon as one target lies at or below it.
            foreach (string item in targets) {
                target = item;
                if (IsOnTargetPath(target, path)) {
                    isParent = true;
                    break;
                }
            }

            if (isParent) {
                // Type 1 children are addressed with 1-based /[n] steps and type 0 children by the
                // name json.l returns. json.C(path) is issued again before each child because the
                // recursive call first issues json.C for the child's path.
                if (nodeType == 1) {
                    format = path + "/[{0}]";
                    count = json.f();

                    for (index = 0; index < count; index++) {
                        json.C(path);
                        CollectNodes(json, string.Format(format, index + 1), paths, values, types, targets);
                    }
                }
                else if (nodeType == 0) {
                    format = path + "/{0}";
                    count = json.f();

                    for (index = 0; index < count; index++) {
                        json.C(path);
                        CollectNodes(json, string.Format(format, json.l(index)), paths, values, types, targets);
                    }
                }
            } else {
                // Paths are stored in the [n-1] form. Type 0 and type 1 values are json.X() text
                // passed through JqD.H at the index of its first '{' or '['; any other type stores
                // json.T().
                paths.Add(ToZeroBasedIndexes(path));
                
                if (nodeType == 0) {
                    text = json.X();
                    values.Add(JqD.H(text, text.IndexOf("{")));
                }
                else if (nodeType == 1) {
                    text = json.X();
                    values.Add(JqD.H(text, text.IndexOf("[")));
                }
                else {
                    values.Add(json.T());
                }

                types.Add(ToValueType(nodeType));
            }
        }

        /// <summary>
        /// Single-target form of CollectNodes used by MergeOne; it does the same walk and gives the
        /// same output, with only one target to test.
        /// </summary>
        private static void CollectPathNodes(Dr json, string path, JAM<string> paths, JAM<string> values, JAM<int> types, string target) {
            json.C(path);
            int nodeType = json.I();
            string format;
            int count;
            int index;
            string text;
            if (IsOnTargetPath(target, path)) {
                if (nodeType == 1) {
                    format = "/[{0}]";
                    count = json.f();

                    for (index = 0; index < count; index++) {
                        json.C(path);
                        CollectPathNodes(json, path + string.Format(format, index + 1), paths, values, types, target);
                    }
                }
                else if (nodeType == 0) {
                    format = "/{0}";
                    count = json.f();

                    for (index = 0; index < count; index++) {
                        json.C(path);
                        CollectPathNodes(json, path + string.Format(format, json.l(index)), paths, values, types, target);
                    }
                }
            } else {
                paths.Add(ToZeroBasedIndexes(path));
                
                if (nodeType == 0) {
                    text = json.X();
                    values.Add(JqD.H(text, text.IndexOf("{")));
                }
                else if (nodeType == 1) {
                    text = json.X();
                    values.Add(JqD.H(text, text.IndexOf("[")));
                }
                else {
                    values.Add(json.T());
                }

                types.Add(ToValueType(nodeType));
            }
        }

        private static string MergeAll(Dr json, JAM<string> paths, JAM<string> values, JAM<int> types) {
            // targets is a copy because CollectNodes appends kept nodes to paths while it walks.
            // The caller's new entries stay first in the lists handed to OD, ahead of the kept
            // nodes.
            JAM<string> targets = (JAM<string>) paths.Clone();
            CollectNodes(json, "/json", paths, values, types, targets);
            OD node = new OD(paths, values, types, false);
            string result = node.ToString();
            return result;
        }

        private static string MergeOne(Dr json, string path, string value, int type) {
            JAM<string> paths = new JAM<string>();
            JAM<string> values = new JAM<string>();
            JAM<int> types = new JAM<int>();
            // Unlike MergeAll, the existing nodes are gathered first and the new value is added
            // last.
            CollectPathNodes(json, "/json", paths, values, types, path);
            paths.Add(path);
            values.Add(value);
            types.Add(type);
            OD node = new OD(paths, values, types, false);
            string result = node.ToString();
            return result;
        }

        /// <summary>
        /// Sets one value at a path in the item's JSON data attribute. Any exception while reading
        /// data counts as an empty body. An empty body is replaced outright by the OD output for
        /// the single path.
        /// </summary>
        public static void t(MelmeTro.RSBItem item, string path, string value, int type) {
            string body;
            try {
                body = item.GetAttr("data");
            }
            catch (Exception) {
                body = "";
            }

            if (item.GetAttr("ContentType").EndsWith("json")) {
                if (body.Equals("")) {
                    OD node = new OD(path, value, type, false);
                    body = node.ToString();
                } else {
                    Dr json = new Dr();
                    json.j("StringProcessingOptions=3");
                    json.p(body);
                    json.gs();
                    // Paths are anchored under /json: /user/id becomes /json/user/id, while /json
                    // and paths under it stay as they are.
                    path = IsOnTargetPath(path, "/json") ? path : "/json" + path;
                    string current = path;
                    
                    if (current.EndsWith("/")) {
                        current = JqD.Q(current, 0, current.Length - 1);
                    }

                    bool found = false;
                    
                    // Walks up the path's ancestors and stops before /json itself. For /json/a/b,
                    // json.b is asked about /json/a/b and then /json/a, and one hit sets found.
                    while (!current.Equals("/json")) {
                        if (json.b(current)) {
                            found = true;
                            break;
                        }

                        current = JqD.Q(current, 0, current.LastIndexOf("/"));
                    }

                    if (found) {
                        body = MergeOne(json, path, value, type);
                    } else {
                        OD node = new OD(path, value, type, false);
                        body = MergeJson(body, node.ToString());
                    }
                }

                item.SetAttr("data", body);
            } else {
                throw new MelmeTro.RSBException("httpadoUtils", "ModifyBody only supported for json right now");
            }
        }

        /// <summary>
        /// Batch form of t: paths, values and types are parallel lists of equal length, matched by
        /// index.
        /// </summary>
        public static void o(MelmeTro.RSBItem item, JAM<string> paths, JAM<string> values, JAM<int> types) {
            string body;
            if (paths.TA() != values.TA()) {
                throw new MelmeTro.RSBException("HttpadoUtils", "xpaths and values must be vectors of the same length");
            }
            
            if (paths.TA() != types.TA()) {
                throw new MelmeTro.RSBException("HttpadoUtils", "xpaths and types must be vectors of the same length");
            }
            try {
                body = item.GetAttr("data");
            }
            catch (Exception) {
                body = "";
            }
            
            if (item.GetAttr("ContentType").EndsWith("json")) {
                // An empty body takes the paths as given, without the /json prefix that the other
                // branch adds.
                if (body.Equals("")) {
                    OD node = new OD(paths, values, types, false);
                    body = node.ToString();
                } else {
                    Dr json = new Dr();
                    json.j("StringProcessingOptions=3");
                    json.p(body);
                    json.gs();
                    bool found = false;
                    
                    // Each path gets its /json prefix and is written back with paths.EM before
                    // MergeAll or OD sees the list; only the trailing-slash trim is local. Once
                    // one path has an existing ancestor, the search is skipped for the rest, but
                    // their prefix is still applied.
                    for (int index = 0; index < paths.TA(); index++) {
                        string current = paths.Pk(index);
                        
                        if (!IsOnTargetPath(current, "/json")) {
                            current = "/json" + current;
                            paths.EM(current, index);
                        }

                        if (current.EndsWith("/")) {
                            current = JqD.Q(current, 0, current.Length - 1);
                        }

                        while (!found && !current.Equals("/json")) {
                            if (json.b(current)) {
                                found = true;
                                break;
                            }

                            current = JqD.Q(current, 0, current.LastIndexOf("/"));
                        }

                        if (found) {
                            continue;
                        }
                    }

                    // An existing ancestor for any single path sends all paths through MergeAll.
                    if (found) {
                        body = MergeAll(json, paths, values, types);
                    } else {
                        OD node = new OD(paths, values, types, false);
                        body = MergeJson(body, node.ToString());
                    }
                }

                item.SetAttr("data", body);
            } else {
                throw new MelmeTro.RSBException("httpadoUtils", "ModifyBody only supported for json right now");
            }
        }
    }
}
