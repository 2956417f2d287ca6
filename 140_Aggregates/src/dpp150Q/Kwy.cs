/*
 * Deletes a GP record or one line of it. For sales lines it fetches the document through
 * I(linesKey, gpObject) and finds the line whose LineSequenceNumber equals delete_lineid. It marks
 * that line DeleteOnUpdate and resubmits the whole document with KNH. Otherwise it queries column
 * metadata for m through YO, takes the id from the key column's value in X, adds subid when a
 * subkey exists, and sends KND.
 */
namespace dpp150Q
{
    using System;

    class Kwy : KwX, li, NQ
    {
        private KgX rows = new KgX();

        public void Ym(Kaf context)
        {
            I(context);

            string createObject = context.XY("createobject");
            string gpObject = context.XY("gpobject");
            bool isSalesLines = KbK.ll(X.GetAttr("issaleslines"), false);
            if (isSalesLines)
            {
                string lineElement = Kgw.r(m, 0, m.Length - 1);
                string linesKey = R.GetAttr("delete_lineskey");
                string lineId = R.GetAttr("delete_lineid");
                string response = I(linesKey, gpObject);
                Kgz record = new Kgz();
                bool searching = true;
                string line = "";
                int position = 0;
                // Scans each line element in turn; position moves to each match's closing tag so
                // the next search starts after it. A match copies the text before the line's
                // content, the edited line, and the rest from its closing tag on.
                do
                {
                    int start = response.IndexOf("<a:" + lineElement + ">", position);
                    if (start != -1)
                    {
                        int end = response.IndexOf("</a:" + lineElement + ">", start);
                        position = end;
                        int contentStart = start + ("<a:" + lineElement + ">").Length;
                        line = Kgw.r(response, contentStart, end);
                        if (line.IndexOf("<a:LineSequenceNumber>" + lineId + "</a:LineSequenceNumber>") != -1)
                        {
                            record.SA(Kgw.r(response, 0, contentStart));
                            // Only a nil DeleteOnUpdate is rewritten to true; any other form is
                            // left unchanged.
                            record.SA(line.Replace("<a:DeleteOnUpdate i:nil=\"true\"/>", "<a:DeleteOnUpdate>true</a:DeleteOnUpdate>"));
                            record.SA(Kgw.J(response, end));
                            break;
                        }
                    }
                    else
                    {
                        searching = false;
                    }
                } while (searching);
                // A cleared searching flag means no line carried the requested LineSequenceNumber.
                if (!searching)
                {
                    throw new KUm("Id " + lineId + " does not exist for the table " + m + ".");
                }

                if (KbK.lB(createObject))
                {
                    createObject = gpObject;
                }
                // Cleared so that rows holds only what the KNH call returns.
                rows.Clear();

                X.SetAttr("record", String.Format(KwX.j, createObject, record.ToString()));
                context.BS(new KNH(), X, this);
            }
            else
            {
                KjK columnQuery = context.UP();
                columnQuery.SetAttr("connectionobject", KNz.p(context));
                columnQuery.SetAttr("query:table", m);
                context.BS(new lU(), columnQuery, this);
                // Every non-subkey key column must have a value in X, or the delete is refused.
                // With several such columns, the last one sets id.
                for (int index = 0; index < rows.g(); index++)
                {
                    Kyj column = (Kyj)rows.H(index);
                    bool isKey = KbK.ll(column.J("IsKey"), false);
                    bool isSubKey = KbK.ll(column.J("other:issubkey"), false);

                    if (isKey && !isSubKey)
                    {
                        if (!KbK.lB(X.GetAttr(column.J("columnname"))))
                        {
                            X.SetAttr("id", X.GetAttr(column.J("columnname")));
                        }
                        else
                        {
                            throw new KUm("The Id must be specified to delete a record in Dynamics GP.");
                        }
                    }
                }

                if (!KbK.lB(context.XY("subkey")))
                {
                    string subId = R.GetAttr("delete_subid");
                    if (KbK.lB(subId))
                    {
                        throw new KUm("The column " + context.XY("subkey") + " must be specified.");
                    }
                    X.SetAttr("subid", subId);
                }
                // Cleared before KND so that YO collects only the delete's results.
                rows.Clear();
                context.BS(new KND(), X, this);
            }
        }
        public void YO(KjK row)
        {
            Kyj item = ((KjR)row).p();
            rows.Add(item);
        }
        public string qW()
        {
            string result = "";
            return result;
        }
    }
}
