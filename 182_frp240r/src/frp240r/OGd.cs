/*
 * Supplies the shared statement header for bulk-load commands: the keyword from vH, the table, an
 * optional quoted column list and the keyword from vD. Subclasses fill in vH and vD and add their
 * own clauses after calling Z. The column set given to Olz comes from source.AZ().W().CC().
 */
namespace frp240r {
        internal abstract class OGd : Olz {
                protected internal OGd(int batch, JMJ<JMJ<object>> rows, OGV owner, OSW source) : base(batch, rows, source.AZ().W().CC(), owner, source) { }

                protected internal abstract string vH();

                protected internal abstract string vD();

                protected internal override OKc Z(int batch, JMJ<JMJ<object>> rows, string table, JFY<JbG> columns, OGV owner) {
                        OKc text = new OKc();
                        text.NH(vH()).NH(table);
                        // The parenthesised list appears only when columns.q() is positive. Names
                        // are double-quoted with inner quotes doubled, and a comma goes before
                        // every name after the first: columns a and b"c give ("a","b""c").
                        if (columns.q() > 0) {
                                text.NH(" (");
                                bool written = false;
                                using (JFV<JbG> iterator = columns.P()) {
                                        while (iterator.MoveNext()) {
                                                JbG column = iterator.Current;
                                                if (written) {
                                                        text.NH(",");
                                                }
                                                text.NH('"').NH(OlS.P(column.I())).NH('"');
                                                written = true;
                                        }
                                }
                                text.NH(")");
                        }
                        text.NH(vD());
                        return text;
                }

                /// <summary>
                /// Returns 1 whatever value is passed in.
                /// </summary>
                public override int Dr(int value) {
                        return 1;
                }
        }
}
