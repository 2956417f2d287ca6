/*
 * Base handler for running a query over a YTO command. DU logs the outgoing text once per
 * instance. Dm sends either the pending message or a fresh request from DS. Te feeds each reply to
 * the object returned by P(), and Fo decides whether ObM.O keeps reading. Every 1000th row,
 * q(true) can set a pending OFH.R through TZ. Fo then returns null so the loop stops, and the next
 * Dm sends that message to resume.
 */
using frp240r;
#nullable disable

#region

using System;

#endregion

namespace frp240r
{
    internal class Obi<TCommand> : ObM<TCommand>
        where TCommand : YTO
    {
        /// <summary>
        /// The default first request is an OFl carrying k(); ObN overrides this.
        /// </summary>
        protected internal virtual OFH DS(TCommand command)
        {
            OFH request = new OFl(command.k());
            return request;
        }

        protected internal override void DU(TCommand command)
        {
            string query = command.k();
            // logged keeps the query from being logged again when DU runs on a later R call for
            // the same instance.
            if (!logged)
            {
                // A null P() counts as a timeout of 0, which selects the shorter log message.
                int timeout = ((YJS)command).P() == null ? 0 : ((YJS)command).P().vS();
                if (Olc.K && !cJ.vm(query))
                {
                    string lower = query.ToLower();
                    // For COPY text with Olc.K set, everything after the first word-start "from"
                    // is hidden. The text is cut through OKV.Y at index + 4, the end of that
                    // "from", and " ****" is appended.
                    if (lower.StartsWith("copy "))
                    {
                        int index = lower.IndexOf("from");
                        // A "from" counts only after whitespace or a double quote. Example: in
                        // "copy x_from from s" the hit at 7 follows "_" and is skipped, so the
                        // search restarts at 11 and accepts the hit at 12.
                        while (index > 0 && !char.IsWhiteSpace(lower[index - 1]) && lower[index - 1] != '"')
                        {
                            index = lower.IndexOf("from", index + 4);
                        }
                        if (index > 0)
                        {
                            query = OKV.Y(query, 0, index + 4) + " ****";
                        }
                    }
                }
                object[] arguments;
                if (timeout > 0)
                {
                    arguments = new object[2];
                    arguments[0] = timeout;
                    arguments[1] = query;
                    command.n().x(3, KE.F, "Query to send (with query timeout {0} secs): {1}", arguments);
                }
                else
                {
                    arguments = new object[1];
                    arguments[0] = query;
                    command.n().x(3, KE.F, "Query to send: {0}", arguments);
                }
            }
            logged = true;
        }

        protected internal override OFH Dm(TCommand command)
        {
            // A message left pending by an earlier q(true) is sent in place of a new query
            // request, and reading it through u clears it.
            OFH request = Y() ? u() : DS(command);
            return request;
        }

        protected internal override OFH Fo(TCommand command, OFH request, OGr response)
        {
            // While a message is pending, every reply ends the loop, so the next Dm can send that
            // message.
            if (Y())
            {
                return null;
            }
            // n().Di is checked first. Otherwise, replies of the listed types return OFH.R to keep
            // reading, and any other type ends the exchange.
            bool handled = command.n().Di(response);
            if (!handled)
            {
                handled = response.AK().W(BackendMessageType.X) ||
                  response.AK().W(BackendMessageType.y) ||
                  response.AK().W(BackendMessageType.i) ||
                  response.AK().W(BackendMessageType.G) ||
                  response.AK().W(BackendMessageType.J) ||
                  response.AK().W(BackendMessageType.F) ||
                  response.AK().W(BackendMessageType.K) ||
                  response.AK().W(BackendMessageType.T) ||
                  response.AK().W(BackendMessageType.Q);
            }
            return handled ? OFH.R : null;
        }

        protected internal override bool Te(TCommand command, OGr response)
        {
            // Completion passes a()'s text to P().u and sets completed, so the next y reply goes
            // through P().a rather than P().k.
            if (response.AK().W(BackendMessageType.T))
            {
                ((YJS)command).P().u(((YdG)response).a(), null, false);
                completed = true;
                return true;
            }
            if (response.AK().W(BackendMessageType.o))
            {
                ((YJS)command).P().u("Suspended", null, false);
                return true;
            }
            // An error reply passes its message and x() to P().u and is logged at level 3 when x()
            // holds. failed makes every later b reply for this instance return false, since it is
            // never reset.
            if (response.AK().W(BackendMessageType.K))
            {
                string message = ((Ydi)response).W();
                ((YJS)command).P().u(null, message, ((Ydi)response).x());
                if (((Ydi)response).x())
                {
                    YTc.n(3, command.n(), message);
                }
                failed = true;
                return false;
            }
            // A b reply resets completed and passes q()'s status to n().Pl. It returns true only
            // if no K reply has come before it.
            if (response.AK().W(BackendMessageType.b))
            {
                completed = false;
                OSu status = ((Ydl)response).q();
                command.n().Pl(status);
                return !failed;
            }
            if (response.AK().W(BackendMessageType.X))
            {
                // A row is dropped unless a() holds. When s() holds only the first row since the
                // last y is kept, and L() must also hold.
                if (!command.a())
                {
                    return false;
                }
                // rowCount counts rows since the last y reply. It drives both the single-row rule
                // and the 1000-row cadence.
                rowCount++;
                if (((YTO)command).s() && rowCount > 1)
                {
                    return false;
                }
                if (!command.L())
                {
                    return false;
                }
                try
                {
                    if (((YJS)command).P().s() == null)
                    {
                        // A null P().s() and any decoding failure both surface as
                        // CommunicationBrokenException. The managed thread id is prefixed to the
                        // message when YTc.K holds.
                        throw new CommunicationBrokenException("Lost server packets");
                    }
                    object[] row = ((YJJ)response).B(command.B(), ((YJS)command).P().Je(), ((YJS)command).P().s());
                    ((YJS)command).P().I(row);
                }
                catch (System.Exception ex)
                {
                    if (YTc.K)
                    {
                        YTc.n(6, command.n(), "Broken server packet" + Describe(response));
                    }
                    string message = ex.Message + "(broken server packet)";
                    if (YTc.K)
                    {
                        string threadId = System.Threading.Thread.CurrentThread.ManagedThreadId.ToString();
                        message = "[" + threadId + "]:" + message;
                    }
                    throw new CommunicationBrokenException(message);
                }
                // Row 1000, 2000 and so on call q(true), which may leave a pending OFH.R that
                // makes Fo stop reading. Every other row calls q(false), which resets the pending
                // message to null.
                q(rowCount % 1000 == 0);
                return true;
            }
            if (response.AK().W(BackendMessageType.F))
            {
                // The first two notice entries are logged as "(first) second" at level 4, so at
                // least two entries must be present.
                string[] notice = ((YdS)response).n();
                OKc text = new OKc("(").NH(notice[0]).NH(") ").NH(notice[1]);
                object[] arguments = new object[1];
                arguments[0] = text.ToString();
                YTc.t(4, command.n(), "Server notice {0}:", arguments);
            }
            else if (response.AK().W(BackendMessageType.y))
            {
                TTz[] columns = ((Ydb)response).h();
                OlF.up layout = OlF.s(columns, false);
                short[] formats = ((Ydb)response).L();
                // A y reply that follows a completion forces q(true). If P().a rejects the layout
                // or L() holds, u() discards the pending message again; otherwise the message
                // stays pending and the loop pauses.
                if (completed)
                {
                    completed = false;
                    q(true);
                    if (!((YJS)command).P().a(layout, formats) || command.L())
                    {
                        u();
                    }
                }
                else
                {
                    ((YJS)command).P().k(layout, formats);
                }
                // Resetting here, after any flush above has logged the previous set's count,
                // starts the count afresh for each result set.
                rowCount = 0;
            }
            else if (response.AK().W(BackendMessageType.i))
            {
                long[] values = ((YJd)response).x();
                ((YJS)command).P().V(values);
            }
            return false;
        }

        private string Describe(OGr response)
        {
            string text = "";
            return text;
        }

        /// <summary>
        /// True exactly when a message is pending.
        /// </summary>
        protected internal override bool Do(TCommand command)
        {
            bool result = Y();
            return result;
        }

        /// <summary>
        /// Without flush, TZ returns null, which clears any pending message in q. With flush, it
        /// logs min(rowCount, 1000) and the total, calls P().j() and returns OFH.R. For example, a
        /// rowCount of 250 logs "Fetched 250 rows (total 250)".
        /// </summary>
        protected internal override OFH TZ(TCommand command, bool flush)
        {
            if (!flush)
            {
                return null;
            }
            object[] arguments = new object[2];
            arguments[0] = 1000 > rowCount ? rowCount : 1000;
            arguments[1] = rowCount;
            YTc.t(4, command.n(), "Fetched {0} rows (total {1})", arguments);
            ((YJS)command).P().j();
            return OFH.R;
        }

        public override string ToString()
        {
            string name = "Run query";
            return name;
        }

        private int rowCount = 0;

        private bool completed = false;

        private bool logged = false;

        private bool failed = false;
    }
}
