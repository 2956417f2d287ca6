/*
 * Turns WHERE-clause comparisons on prompt columns into request parameters. w walks the condition
 * tree and, for each prompt, records a name=value pair in parameters, the prompt name in assigned
 * and a display value in values keyed by column name. e then checks that every required prompt got
 * a value and returns the pairs, and u returns the display values. k builds XPath-to-column maps
 * for either the aggregate or the plain columns. w must run before e and u, since those only read
 * what w stored.
 */
namespace alviNor
{
    using System;
    #region Using directives
    using System.Linq;
    #endregion
    internal class WkF
    {
        private iF columns;
        private RCR<string> parameters;
        /// <summary>
        /// Prompt names that already have a value; a second condition on the same prompt name
        /// throws, even when it comes through a different column with that prompt.
        /// </summary>
        private xjF<string, string> assigned;
        /// <summary>
        /// Maps column name to the value reported back. This differs from the sent parameter for
        /// type code 6 and for ID lists, which keep only the last ID.
        /// </summary>
        private xjF<string, string> values;
        public WkF(iF columns)
        {
            this.columns = columns;
            parameters = new RCR<string>();
            assigned = new xjF<string, string>();
            values = new xjF<string, string>();
        }
        /// <summary>
        /// Only AND nodes of RiP are descended, left side then right. Other RiP operators and
        /// conditions that are neither RiP nor Rij are ignored without error.
        /// </summary>
        public void w(RLN condition)
        {
            RiP binary;
            Rij comparison;
            RNN op;
            Rkt columnRef;
            RLN operand;
            xxY column;
            bool isPrompt;
            string promptName, promptType;
            int dataType;
            Wee ids;
            RkA list;
            string lastId;
            xYs item;
            string id;
            xYs literal;
            string parameterName, parameterValue, displayValue;
            if (condition is RiP)
            {
                binary = (RiP) condition;
                if (binary.k() == RkB.AND)
                {
                    w(binary.I());
                    w(binary.x());
                }
            }
            else if (condition is Rij)
            {
                comparison = (Rij) condition;
                op = comparison.k();
                // The column reference may be on either side; comparisons with no column
                // reference, or column against column, add no parameter.
                if (comparison.f() is Rkt)
                {
                    columnRef = (Rkt) comparison.f();
                    operand = comparison.n();
                }
                else if (comparison.n() is Rkt)
                {
                    columnRef = (Rkt) comparison.n();
                    operand = comparison.f();
                }
                else
                {
                    return;
                }
                if (operand is Rkt)
                {
                    return;
                }
                column = this.columns.Y(columnRef.T());
                // Columns without other:PromptName are ordinary filters and are not handled here.
                isPrompt = !sR.TV(column.KO("other:PromptName"));
                if (!isPrompt)
                {
                    return;
                }
                promptName = column.KO("other:PromptName");
                promptType = column.KO("other:PromptType");
                dataType = column.s();
                if (this.assigned.ContainsKey(promptName))
                {
                    throw WiL.n("Prompt [{0}] has already been given a value in this query.", new string[]{column.C()});
                }
                // Prompts accept only EQ and INSET; any other operator throws.
                if (op != RNN.EQ && op != RNN.INSET)
                {
                    throw WiL.n("Prompt [{0}] does not support the {1} operator.", new string[]{column.C(), Rij.e(op)});
                }
                // A list operand with an operator other than INSET adds nothing, and lists are
                // accepted only for multipleid prompts.
                if (operand is RkA)
                {
                    if (op != RNN.INSET)
                    {
                        return;
                    }
                    if (!sR.Rj("multipleid", promptType))
                    {
                        throw WiL.n("Prompt [{0}] does not support the {1} operator.", new string[]{column.C(), Rij.e(op)});
                    }
                    ids = new Wee();
                    list = (RkA) operand;
                    lastId = null;
                    // Entries whose cO() is null or of kind xYu.Z, and IDs for which sR.TV holds,
                    // are skipped. An ID containing '!' throws, because '!' joins the IDs.
                    // Example: IN ('a1', 'b2') sends promptName!WID=a1!b2, with each side passed
                    // through sR.TT, and stores b2 as the display value.
                    foreach (RLN entry in list.P())
                    {
                        item = entry.cO();
                        if (item == null || item.C() == xYu.Z)
                        {
                            continue;
                        }
                        id = item.R("");
                        if (sR.TV(id))
                        {
                            continue;
                        }
                        if (id.Contains("!"))
                        {
                            throw WiL.n("Prompt [{0}] requires an ID value, but [{1}] is not a valid Workday ID.", new string[]{column.C(), id});
                        }
                        lastId = id;
                        if (ids.Y() > 0)
                        {
                            ids.WF("!");
                        }
                        ids.WF(id);
                    }
                    if (sR.TV(lastId))
                    {
                        throw WiL.n("Could not find any valid ID values in prompt [{0}] list.", new string[]{column.C()});
                    }
                    parameters.Add(sR.TT(promptName + "!WID") + "=" + sR.TT(ids.ToString()));
                    this.assigned.j(promptName, promptName);
                    this.values.j(column.C(), lastId);
                }
                else
                {
                    // A single-value operand with INSET throws here, because only EQ passes this
                    // check.
                    if (comparison.k() != RNN.EQ)
                    {
                        throw WiL.n("Prompt [{0}] does not support the {1} operator.", new string[]{column.C(), Rij.e(op)});
                    }
                    literal = operand.cO();
                    // A literal that is null or of kind xYu.Z adds nothing, so a required prompt
                    // compared to it fails later in e.
                    if (literal == null || literal.C() == xYu.Z)
                    {
                        return;
                    }
                    parameterName = promptName;
                    parameterValue = literal.R("");
                    displayValue = null;
                    // ID prompts need a value free of '!' and are sent under promptName!WID.
                    // Otherwise type code 6 is sent in DateFormats.D form while the display keeps
                    // gO(""), type code 5 is sent in DateFormats.q form, and type code 3 becomes
                    // "1" or "0" through sR.RY.
                    if (sR.Rj("singleid", promptType) || sR.Rj("multipleid", promptType))
                    {
                        if (sR.TV(parameterValue) || parameterValue.Contains("!"))
                        {
                            throw WiL.n("Prompt [{0}] requires an ID value, but [{1}] is not a valid Workday ID.", new string[]{column.C(), parameterValue});
                        }
                        parameterName = promptName + "!WID";
                    }
                    else if (dataType == 6)
                    {
                        displayValue = Mv.n(parameterValue).gO("");
                        parameterValue = Mv.n(parameterValue).gO(DateFormats.D);
                    }
                    else if (dataType == 5)
                    {
                        parameterValue = Mv.n(parameterValue).gO(DateFormats.q);
                    }
                    else if (dataType == 3)
                    {
                        parameterValue = sR.RY(parameterValue, false) ? "1" : "0";
                    }
                    if (displayValue == null)
                    {
                        displayValue = parameterValue;
                    }
                    parameters.Add(sR.TT(parameterName) + "=" + sR.TT(parameterValue));
                    this.assigned.j(promptName, promptName);
                    this.values.j(column.C(), displayValue);
                }
            }
        }
        /// <summary>
        /// Throws for the first prompt column whose other:PromptOptional reads false through sR.RY
        /// (true fallback argument) and whose prompt name w never assigned. Returns the parameters
        /// list object itself, so any later w call adds to the same list.
        /// </summary>
        public RCR<string> e()
        {
            int index;
            xxY column;
            bool isPrompt;
            bool optional;
            string promptName;
            RCR<string> result;
            for (index = 0; index < this.columns.P(); index++)
            {
                column = this.columns.x(index);
                isPrompt = !sR.TV(column.KO("other:PromptName"));
                if (!isPrompt)
                {
                    continue;
                }
                optional = sR.RY(column.KO("other:PromptOptional"), true);
                if (optional)
                {
                    continue;
                }
                promptName = column.KO("other:PromptName");
                if (!this.assigned.ContainsKey(promptName))
                {
                    throw WiL.n("Prompt [{0}] is required, but no valid value was found in the query.", new string[]{column.C()});
                }
            }
            result = parameters;
            return result;
        }
        /// <summary>
        /// Maps other:XPath to column name for the columns whose other:IsAggregate matches
        /// aggregate, skipping those without an XPath; Wks calls this once with false and once with
        /// true for its two handler maps.
        /// </summary>
        public WMN k(bool aggregate)
        {
            WMN paths;
            int index;
            xxY column;
            bool isAggregate;
            string xpath;
            paths = new WMN();
            for (index = 0; index < this.columns.P(); index++)
            {
                column = this.columns.x(index);
                isAggregate = sR.RY(column.KO("other:IsAggregate"), false);
                if (isAggregate != aggregate)
                {
                    continue;
                }
                xpath = column.KO("other:XPath");
                if (sR.TV(xpath))
                {
                    continue;
                }
                paths.k(xpath, column.C());
            }
            return paths;
        }
        /// <summary>
        /// Returns the values map itself, not a copy.
        /// </summary>
        public xjF<string, string> u()
        {
            xjF<string, string> result;
            result = this.values;
            return result;
        }
    }
}
