/*
 * Evaluates one formatter expression from a script element against a script context. A given
 * formatter name is resolved through the context (context.s, g or H, by kind); otherwise one of
 * three shared default formatters is used. Parameter expressions are evaluated into arguments
 * before each call. j handles three reference kinds chosen by its type argument, g formats one
 * value by name, and K calls a named static function through context.y. Every failure is rethrown
 * as XHe describing the call, its arguments and the element's text.
 */
namespace rjo150g {
    using System;
    
    
    internal sealed class Xsk {
        
        /// <summary>
        /// Shared by all instances; used for type 2 value references when no formatter name is set.
        /// </summary>
        private static rjo150g.jr defaultValueFormatter = new rjo150g.XyT();
        
        /// <summary>
        /// Used for type 4 references when no formatter name is set.
        /// </summary>
        private static rjo150g.XyB defaultFeedFormatter = new rjo150g.Xyl();
        
        /// <summary>
        /// Used for type 3 references, and for type 2 references whose parsed name has Y set, when
        /// no formatter name is set.
        /// </summary>
        private static rjo150g.XyW defaultItemFormatter = new rjo150g.Xyv();
        
        /// <summary>
        /// Argument expressions, each cast to XsX when evaluated; null when there are none.
        /// </summary>
        private rjo150g.Xms parameters;
        
        /// <summary>
        /// Refilled by EvaluateArguments on every call; stays null when parameters is null.
        /// </summary>
        private string[] arguments;
        
        private string formatterName;
        
        private rjo150g.XFa element;
        
        /// <summary>
        /// Element text, trimmed and quoted in error messages.
        /// </summary>
        private string text = "";
        
        /// <summary>
        /// Leaves formatterName and parameters null. As a result, j falls back to the default
        /// formatters, g passes null to context.g, and K uses its default class name.
        /// </summary>
        public Xsk(rjo150g.XFa con, string h) {
            element = con;
            this.text = h;
        }
        
        /// <summary>
        /// Rejects a null or empty formatter name with XHe tied to the element; parameters may be
        /// null.
        /// </summary>
        public Xsk(string formatter, rjo150g.Xms par, string itxt, rjo150g.XFa con) {
            if (((formatter == null) 
                        || (formatter.Length <= 0))) {
                throw new rjo150g.XHe("rsb:format", "Malformed formatter, null formatter.", con);
            }
            element = con;
            formatterName = formatter;
            parameters = par;
            this.text = itxt;
        }
        
        /// <summary>
        /// Arguments are evaluated again on every call, so they reflect the context's current
        /// state. The array length matches the parameter count, and element x comes from parameter
        /// x.
        /// </summary>
        private void EvaluateArguments(rjo150g.Xay context) {
            if ((parameters == null)) {
                return;
            }
            arguments = new string[parameters.f()];
            for (int x = 0; (x < parameters.f()); x = (x + 1)) {
                arguments[x] = ((rjo150g.XsX)(parameters.O(x))).l(context);
            }
        }
        
        /// <summary>
        /// Type 2 formats an attribute reference named by item, type 3 formats pcon as a whole with
        /// an item formatter, and type 4 builds output from the list stored under pcon's value for
        /// item. Any other type returns "". Any exception, including an XHe thrown inside, is
        /// wrapped once more by the catch below.
        /// </summary>
        public string j(rjo150g.Xay context, rjo150g.XHC pcon, bool ctrl, string item, int type) {
            try {
                string str = "";
                this.EvaluateArguments(context);
                if ((type == 2)) {
                    rjo150g.XyX opname = rjo150g.XXZ.Mf(item);
                    if ((opname != null)) {
                        if (opname.Y) {
                            rjo150g.XyW cf = ((formatterName == null) 
                                        ? rjo150g.Xsk.defaultItemFormatter 
                                        : context.s(formatterName));
                            rjo150g.XHC pc = null;
                            // pcon is used directly only when ctrl is set, the parsed name's i is
                            // null or "*", and F is "*". Otherwise the copy from pcon.Dr(item,
                            // ctrl) is formatted.
                            if ((ctrl 
                                        && !(((opname.i != null) 
                                        && !opname.i.Equals("*")) 
                                        || !opname.F.Equals("*")))) {
                                pc = pcon;
                            }
                            else {
                                pc = pcon.Dr(item, ctrl);
                            }
                            str = cf.DL(new rjo150g.Xae(pc), this.arguments);
                        }
                        else {
                            rjo150g.jr cf = ((formatterName == null) 
                                        ? rjo150g.Xsk.defaultValueFormatter 
                                        : context.g(formatterName));
                            // The lookup name is F alone, or "i:F" when i is present; for example,
                            // i "form" and F "id" give "form:id".
                            string iname = ((opname.i == null) 
                                        ? opname.F 
                                        : (opname.i + (":" + opname.F)));
                            rjo150g.Xms iatts = pcon.DF(iname, ctrl);
                            string[] res = null;
                            // Without N, all values go to the formatter, or a single null when the
                            // lookup gives null.
                            if (!opname.N) {
                                if ((iatts == null)) {
                                    res = new string[1];
                                    res[0] = null;
                                }
                                else {
                                    res = new string[iatts.f()];
                                    for (int x = 0; (x < iatts.f()); x = (x + 1)) {
                                        res[x] = ((string)(iatts.O(x)));
                                    }
                                }
                            }
                            else {
                                // With N, X picks one value, 1-based. For values a, b and c, X of
                                // 2 passes b and X of -1 passes the count "3". A null lookup or
                                // fewer than X values passes a single null.
                                if (((iatts == null) 
                                            || (iatts.f() < opname.X))) {
                                    res = new string[1];
                                    res[0] = null;
                                }
                                else {
                                    res = new string[1];
                                    // An X of -1 together with a non-null T is rejected as an
                                    // invalid array suffix.
                                    if ((opname.X == -1)) {
                                        if ((opname.T != null)) {
                                            throw new rjo150g.XHe("rsb:format", ("Invalid array suffix " 
                                                            + (opname.T + "")), element);
                                        }
                                        res[0] = (iatts.f() + "");
                                    }
                                    else {
                                        res[0] = ((string)(iatts.O((opname.X - 1))));
                                    }
                                }
                            }
                            str = cf.Lh(res, this.arguments);
                        }
                    }
                    else {
                        throw new rjo150g.XHe("rsb:format", ("Attempt to reference the value of an attribute using an invalid name " 
                                        + (item + "")), element);
                    }
                }
                else {
                    if ((type == 3)) {
                        rjo150g.XyW cf = ((formatterName == null) 
                                    ? rjo150g.Xsk.defaultItemFormatter 
                                    : context.s(formatterName));
                        str = cf.DL(new rjo150g.Xae(pcon), this.arguments);
                    }
                    else {
                        if ((type == 4)) {
                            rjo150g.XyB cf = ((formatterName == null) 
                                        ? rjo150g.Xsk.defaultFeedFormatter 
                                        : context.H(formatterName));
                            // The item's value from pcon is the key into context.A; an absent or
                            // empty list there throws XHe.
                            string furl = pcon.j(item);
                            rjo150g.Xms flist = ((rjo150g.Xms)(context.A.g(furl)));
                            if (((flist == null) 
                                        || (flist.f() == 0))) {
                                throw new rjo150g.XHe("rsb:format", ("No feed url found in :" 
                                                + (item + "")), element);
                            }
                            // The first entry is formatted with DY together with the arguments,
                            // each later entry with iL, and xu's result is appended last.
                            str = cf.DY(new rjo150g.Xae(((rjo150g.XHC)(flist.O(0)))), this.arguments);
                            for (int x = 1; (x < flist.f()); x = (x + 1)) {
                                str = (str 
                                            + cf.iL(new rjo150g.Xae(((rjo150g.XHC)(flist.O(x))))));
                            }
                            str = (str + cf.xu());
                        }
                    }
                }
                return str;
            }
            catch (System.Exception e) {
                // Builds a label for the message. Item "x" with formatter "f" and parameters
                // evaluating to 1 and 2 gives [ x | f("1", "2") ]. With no formatter, the bracket
                // closes before the arguments: [ x ]("1", "2"). A parameter that fails to evaluate
                // is shown as its own text between FAILED markers.
                bool fname = false;
                string ifname = ("[ " + item);
                if ((formatterName == null)) {
                    ifname = (ifname + " ]");
                    fname = true;
                }
                else {
                    ifname = ((ifname + " | ") 
                                + formatterName);
                }
                string args = "";
                if ((parameters != null)) {
                    args = (args + "(");
                    for (int x = 0; (x < parameters.f()); x = (x + 1)) {
                        if ((x == 0)) {
                            args = (args + "\"");
                        }
                        else {
                            args = (args + ", \"");
                        }
                        try {
                            args = (args + ((rjo150g.XsX)(parameters.O(x))).l(context));
                        }
                        catch (System.Exception) {
                            args = (((args + " FAILED -> ") 
                                        + (((rjo150g.XsX)(parameters.O(x))) + "")) 
                                        + " <- FAILED ");
                        }
                        args = (args + "\"");
                    }
                    args = (args + ")");
                }
                ifname = (ifname + args);
                if ((fname == false)) {
                    ifname = (ifname + " ]");
                }
                throw new rjo150g.XHe("rsb:format", (((("Formatter " 
                                + (ifname + " failed in the evaluation of ")) 
                                + (this.text.Trim() + ". The error was:\n")) 
                                + rjo150g.XDj.l(e)) 
                                + ""), element);
            }
        }
        
        /// <summary>
        /// Formats the single value item with the value formatter resolved from formatterName,
        /// passing the arguments as the second input. Error messages list the value and each
        /// parameter on its own line.
        /// </summary>
        public string g(rjo150g.Xay context, string item) {
            try {
                this.EvaluateArguments(context);
                rjo150g.jr cf = context.g(formatterName);
                string[] names = new string[1];
                names[0] = item;
                return cf.Lh(names, this.arguments);
            }
            catch (System.Exception e) {
                // The placeholder is written into the field, so it stays set for later calls on
                // this instance.
                if ((formatterName == null)) {
                    formatterName = "[] - ValueOf";
                }
                string args = "";
                if ((parameters != null)) {
                    for (int x = 0; (x < parameters.f()); x = (x + 1)) {
                        try {
                            args = (args + "\n");
                            args = (args + ((rjo150g.XsX)(parameters.O(x))).l(context));
                        }
                        catch (System.Exception) {
                            args = ((args + "Unable to evaluate: ") 
                                        + (((rjo150g.XsX)(parameters.O(x))) + ""));
                        }
                    }
                }
                throw new rjo150g.XHe("rsb:format", (((((("Formatter " 
                                + (formatterName + " failed in the evaluation of ")) 
                                + (this.text.Trim() + ". The error was:\n")) 
                                + rjo150g.XDj.l(e)) 
                                + "\nValue: ") 
                                + (item + "")) 
                                + ("\nParameters: " 
                                + (args + ""))), element);
            }
        }
        
        /// <summary>
        /// Calls function item through context.y with the evaluated arguments and returns its
        /// result as a string, or "" when the result is null.
        /// </summary>
        public string K(rjo150g.Xay context, string cs, string item) {
            try {
                this.EvaluateArguments(context);
                // A given cs becomes cs, a dot and cs again, so "Tools" gives "Tools.Tools". A
                // null cs is replaced by a fixed default class name.
                if ((cs != null)) {
                    cs = (cs + ("." + cs));
                }
                else {
                    cs = "MelmeTro.RsbOps.RSBFunctions";
                }
                object ret1 = context.y(cs, item, this.arguments);
                if ((ret1 == null)) {
                    return "";
                }
                return ret1.ToString();
            }
            catch (System.Exception e) {
                // When context.y fails, the label uses the resolved class name: item trim with one
                // argument "a" gives [ Tools.Tools.trim("a") ].
                string ifname = ("[ " + (cs + ("." + item)));
                string args = "";
                if ((parameters != null)) {
                    args = (args + "(");
                    for (int x = 0; (x < parameters.f()); x = (x + 1)) {
                        if ((x == 0)) {
                            args = (args + "\"");
                        }
                        else {
                            args = (args + ", \"");
                        }
                        try {
                            args = (args + ((rjo150g.XsX)(parameters.O(x))).l(context));
                        }
                        catch (System.Exception) {
                            args = (((args + " FAILED -> ") 
                                        + (((rjo150g.XsX)(parameters.O(x))) + "")) 
                                        + " <- FAILED ");
                        }
                        args = (args + "\"");
                    }
                    args = (args + ")");
                }
                ifname = (ifname + args);
                ifname = (ifname + " ]");
                throw new rjo150g.XHe("rsb:format", ((("Static function " 
                                + (ifname + " failed in the evaluation of ")) 
                                + (this.text.Trim() + ". The error was:\n")) 
                                + rjo150g.XDj.l(e)), element);
            }
        }
    }
}
