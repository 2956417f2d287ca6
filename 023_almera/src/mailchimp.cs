namespace almera {
    /// <summary>
    /// Builds the rsb:check handler from an element's attributes and adds a 'value' mode that
    /// branches on a computed string. Without 'value', execution is delegated to the base class.
    /// </summary>
    internal sealed class BdY: BdH {
        /// <summary>
        /// Holds the parsed 'value' expression, or null when the element has no 'value' attribute;
        /// its presence decides which branch Fd takes.
        /// </summary>
        private Bas valueAttr = null;

        public BdY(BCT node) {
            bgt = node;
            k = null;
            BET attributes = bgt.S.Fx();

            // Each attribute name is tested against the known names, so a repeated name simply
            // overwrites the earlier assignment; any unrecognised name aborts construction with
            // BYr.
            while (attributes.FS()) {
                BCk attribute = (BCk) attributes.FR();
                string name = attribute.t();
                string attrValue = attribute.P();

                if (BvN.k(name, "attr")) {
                    K = new Bas(attrValue, bgt);
                } else if (BvN.k(name, "item")) {
                    bgs = new Bas(attrValue, bgt);
                } else if (BvN.k(name, "action")) {
                    Y = attrValue;
                } else if (BvN.k(name, "value")) {
                    valueAttr = new Bas(attrValue, bgt);
                } else {
                    throw new BYr("rsb:check", "Unknown attribute " + name + ".", bgt);
                }
            }
            // J is set after the loop, so no attribute can override it.
            J = "hasvalue";

            // At least one of 'attr' or 'value' must be present, so an element carrying only
            // 'item' or 'action' is rejected here.
            if (K == null && valueAttr == null) {
                throw new BYr("rsb:check", "Attribute 'attr' or 'value' must be specified for rsb:check.", bgt);
            }

            // With 'value' given, neither K nor u may be set; the check runs after the loop, so
            // attribute order does not matter.
            if (valueAttr != null && (K != null || u != null)) {
                throw new BYr("rsb:check", "If 'value' is specified 'attr' may not be specfied in rsb:check.", bgt);
            }
        }

        public override void Fd(BdX context) {
            // Only the 'value' form is handled locally; every other configuration reuses the
            // inherited behaviour.
            if (valueAttr == null) {
                base.Fd(context);
            } else {
                string text = valueAttr.A(context);

                // Only an empty string or a text matched as "false" by BvN.k counts as false, so
                // for example "0" or "no" still runs the children.
                if (!(text.Equals("") || BvN.k(text, "false"))) {
                    BEi children = bgt.A();
                    BET iterator = children.Fx();
                    while (iterator.FS()) {
                        BCT child = (BCT) iterator.FR();
                        // Children whose bzd slot holds no handler are skipped, and each remaining
                        // handler receives the same context in document order.
                        BYL handler = (BYL) child.bzd;
                        if (handler != null) {
                            handler.Fd(context);
                        }
                    }
                } else if (k != null) {
                    k.Fd(context);
                }
            }
        }
    }

    /// <summary>
    /// Builds the rsb:equals handler; both 'attr' and 'value' are mandatory, and 'case' only
    /// affects which comparison name is stored in J.
    /// </summary>
    internal sealed class Bda: BdH {
        private string caseMode = null;

        public Bda(BCT node)  {
            bgt = node;
            k = null;
            BET attributes = bgt.S.Fx();

            while (attributes.FS()) {
                BCk attribute = (BCk) attributes.FR();
                string name = attribute.t();
                string attrValue = attribute.P();

                if (BvN.k(name, "attr")) {
                    K = new Bas(attrValue, bgt);
                } else if (BvN.k(name, "action")) {
                    Y = attrValue;
                } else if (BvN.k(name, "item")) {
                    bgs = new Bas(attrValue, bgt);
                } else if (BvN.k(name, "value")) {
                    this.M = new Bas(attrValue, bgt);
                } else if (BvN.k(name, "case")) {
                    caseMode = attrValue;
                } else {
                    throw new BYr("rsb:equals", "Unknown attribute " + name + ".", bgt);
                }
            }
            J = "equals";

            // The 'case' value is lowercased before matching, so "IGNORE" or "Insensitive" both
            // switch J to "equalsignorecase"; any other text keeps "equals".
            if (caseMode != null && (caseMode.ToLower().Equals("ignore") || caseMode.ToLower().Equals("insensitive"))) {
                    J = "equalsignorecase";
            }

            if (K == null || this.M == null) {
                throw new BYr("rsb:equals", "Attribute 'attr' and 'value' must be specified for rsb:equal.", bgt);
            }
        }
    }

    /// <summary>
    /// Builds the rsb:notnull handler, accepting 'attr', 'action' and 'item' only.
    /// </summary>
    internal sealed class Bdd: BdH {
        public Bdd(BCT node) {
            bgt = node;
            k = null;
            BET attributes = bgt.S.Fx();

            while (attributes.FS()) {
                BCk attribute = (BCk) attributes.FR();
                string name = attribute.t();
                string attrValue = attribute.P();

                if (BvN.k(name, "attr")) {
                    K = new Bas(attrValue, bgt);
                } else if (BvN.k(name, "action")) {
                    Y = attrValue;
                } else if (BvN.k(name, "item")) {
                    bgs = new Bas(attrValue, bgt);
                } else {
                    throw new BYr("rsb:notnull", "Unknown attribute " + name + ".", bgt);
                }
            }
            J = "notnull";

            // The element passes validation when either 'attr' or 'item' is present; only when
            // both are missing is it rejected.
            if (K == null && bgs == null) {
                throw new BYr("rsb:notnull", "Attribute 'attr' must be specified for rsb:notnull.", bgt);
            }
        }
    }

    /// <summary>
    /// Builds the rsb:notequals handler; it accepts the same attributes as rsb:equals except
    /// 'case', and it stores "notequals" in J.
    /// </summary>
    internal sealed class Bdu: BdH {
        public Bdu(BCT node) {
            bgt = node;
            k = null;
            BET attributes = bgt.S.Fx();

            while (attributes.FS()) {
                BCk attribute = (BCk) attributes.FR();
                string name = attribute.t();
                string attrValue = attribute.P();

                if (BvN.k(name, "attr")) {
                    K = new Bas(attrValue, bgt);
                } else if (BvN.k(name, "value")) {
                    this.M = new Bas(attrValue, bgt);
                } else if (BvN.k(name, "item")) {
                    bgs = new Bas(attrValue, bgt);
                } else if (BvN.k(name, "action")) {
                    Y = attrValue;
                } else {
                    throw new BYr("rsb:notequals", "Unknown attribute " + name + ".", bgt);
                }
            }
            J = "notequals";

            if (K == null || this.M == null) {
                throw new BYr("rsb:notequals", "Attribute 'attr' and 'value' must be specified for rsb:notequal.", bgt);
            }
        }
    }


    /// <summary>
    /// Handles rsb:include by loading another script file, caching what it loads and running it
    /// inside the current context.
    /// </summary>
    internal sealed class BdC: BYL {
        private BCT node;
        private Bas fileAttr;
        /// <summary>
        /// Shared by u and y: u stores raw file text under a resolved path, while y stores loaded
        /// Bak objects under the file string it was called with.
        /// </summary>
        private BEz cache = new BEz();
        private bool resolveLocal = false;
        private string language = null;

        public BdC(BCT element) {
            node = element;
            BET attributes = node.S.Fx();

            while (attributes.FS()) {
                BCk attribute = (BCk) attributes.FR();
                string name = attribute.t();
                string attrValue = attribute.P();

                // File names are matched by lowercased prefix, so 'file', 'FILE' and 'document'
                // all set fileAttr; 'resolvelocal' and 'language' are matched case-sensitively.
                if (name.ToLower().StartsWith("file") || name.ToLower().StartsWith("document")) {
                    fileAttr = new Bas(attrValue, node);
                } else if (name.StartsWith("resolvelocal")) {
                    // Any value other than "true" in any letter case leaves resolveLocal false.
                    if (attrValue.ToLower().Equals("true")) {
                        resolveLocal = true;
                    }
                } else if (name.StartsWith("language")) {
                    language = attrValue;
                } else {
                    throw new BYr("rsb:include", "Unknown attribute " + name + ".", node);
                }
            }

            if (language != null && (fileAttr == null || fileAttr.ToString().Equals(""))) {
                throw new BYr("rsb:include", "The file to be included must be specified when language is set.", node);
            }

            // With resolveLocal set and no language, the script is loaded once at construction
            // using a null context and the attribute's raw text, and the result is attached to
            // node.t().bzd.
            if (resolveLocal && language == null && fileAttr != null) {
                BYf script = y(null, fileAttr.ToString());
                node.t().bzd = script;
            }
        }

        public void Fd(BdX context) {
            // When a language is set, Fd does nothing; the file is instead exposed through P and
            // u.
            if (language != null) {
                return;
            }

            // These context calls happen before the missing-file check, so they run even when the
            // include then fails.
            context.f();
            context.vx(node.bza);

            if (fileAttr == null) {
                throw new BYr("rsb:include", "The file to be included must be specified.", node);
            }
            BYf script = y(context, fileAttr.A(context));
            if (script != null) {
                // The guard compares the value from context.W.k.f() against 200 before the script
                // is pushed with r.
                if (context.W.k.f() > 200) {
                    throw new BYr("rsb:include", "Unable to include file because scripts circular references.", node);
                }
                context.W.k.r(script);
                // The finally block calls context.W.k.y() even if the included script throws,
                // undoing the r call made just before.
                try {
                    script.Fd(context);
                } finally {
                    context.W.k.y();
                }
            }
        }

        public string P() {
            string result = language;
            return result;
        }

        /// <summary>
        /// Resolves the file against node.P.cah and returns its text, reading from disk only on the
        /// first request for that path; read failures are rethrown as BYr.
        /// </summary>
        public string u() {
            string path = BWf.J(null, node.P.cah, fileAttr.ToString());
            if (cache.ContainsKey(path)) {
                return (string) cache.h(path);
            }
            string content = null;
            try {
                content = BWf.z(null, path);
            }
            catch (BYN e) {
                throw new BYr("rsb:include", "Unable to read the file specified in include." + BCs.i(e), node);
            }
            cache.r(path, content);
            return content;
        }

        /// <summary>
        /// Loads and caches the script for a file, returning null for a null or empty name; the
        /// cache key is the name before any path resolution.
        /// </summary>
        private BYf y(BdX context, string file) {
            try {
                string key = file;
                if (cache.ContainsKey(key)) {
                    return ((Bak)cache.h(key)).X;
                }

                if (!(file == null || file.Equals(""))) {
                    string baseDir = node.P.cah;
                    Bak loaded = null;

                    // A name containing '~' is resolved through BWf.eU; otherwise it is joined
                    // with the base directory when one exists, or else left unchanged.
                    if (file.IndexOf('~') != -1) {
                        file = BWf.eU(context, file);
                    } else if (baseDir != null) {
                        file = BWf.J(context, baseDir, file);
                    } 

                    string path = file;
                    string resolveDir = BWf.t(file);

                    // resolveLocal makes the loaded script resolve its own relative paths against
                    // this node's base directory rather than its own folder.
                    if (resolveLocal) {
                        resolveDir = baseDir;
                    }

                    loaded = new Bak(path, resolveDir);
                    loaded.L();
                    // Loading happens before linking: loaded.L runs first, then node.L and
                    // loaded.b.y connect the loaded tree to this node.
                    node.L(loaded.b);
                    loaded.b.y(node);

                    if (loaded != null) {
                        cache.r(key, loaded);
                        return loaded.X;
                    }
                }
            }
            catch (System.Exception e) {
                throw new BYr("rsb:include", "Could not include file " + file + ". " + BCs.i(e), node);
            }
            return null;
        }
    }
}
