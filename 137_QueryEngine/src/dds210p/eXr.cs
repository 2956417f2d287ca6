/*
 * Reads a JSON change message whose fields are looked up by names such as change_kind,
 * change_columnnames and change_oldkeys_keynames. AC parses the raw text into a list of change
 * entries and sets the operation from the first entry it can classify. RG uses that operation to
 * copy either the column pairs or the old-key pairs of every entry into values.dW. RG therefore
 * depends on AC having run first.
 */
using System;

namespace dds210p {
    internal class eXr : eXJ {
        /// <summary>
        /// Filled by AC and read by RG. It stays null until AC runs.
        /// </summary>
        private hTm<gcF> changes;
        /// <summary>
        /// Set from the first classified entry and applied to every entry in RG.
        /// </summary>
        private int operation;

        /// <summary>
        /// Unlike eXm, the message is stored without any conversion.
        /// </summary>
        internal override void RQ(string message) {
            I = message;
        }
        internal override int AC() {
            ekc parser = new ekc( new lku().X()); 
            parser.X(I, "/json");
            changes = parser.q();

            for (int index = 0; index < changes.xQ(); index++) {
                string kind = changes.QG(index).BT("change_kind");

                int result;
                // Entries for which eTJ.hN is true are skipped. The first other entry decides the
                // result, and an unknown kind there throws.
                bool flag = eTJ.hN(kind);
                if (!flag) {
                    flag = !eTJ.mq(kind, "insert");
                    if (!flag) {
                        operation = 0;
                    } else {
                        flag = !eTJ.mq(kind, "update");
                        if (!flag) {
                            operation = 1;
                        } else {
                            flag = !eTJ.mq(kind, "delete");
                            if (!flag) {
                                operation = 2;
                            } else {
                                throw new Exception("Unknown operation type, data: " + I);
                            }
                        }
                    }
                    result = operation;
                    return result;
                }
            }
            // Returned when no entry was classified, including an empty list.
            return 3;
        }

        internal override void RG(gur<string, string> values) {
            // If AC has not run or found no entries, nothing is added.
            bool flag = changes != null && changes.xQ() != 0;
            if (!flag) {
                return;
            }
            for (int index = 0; index < changes.xQ(); index++)
            {
                gcF change = changes.QG(index);
                // Delete reads the old-key arrays, while insert and update read the column arrays.
                flag = operation == 2;
                if (!flag) {
                    int nameCount = change.BR("change_columnnames");
                    int valueCount = change.BR("change_columnvalues");
                    flag = nameCount == valueCount;
                    if (!flag) {
                        // The name and value arrays must have the same length, so each name pairs
                        // with the value at the same index.
                        throw new Exception("Failed to parse wal2json result, data" + I);
                    }

                    // Example: names ["id","v"] and values ["1","x"] give dW("id","1") then
                    // dW("v","x"). Names repeated in later entries are passed again.
                    for (int k = 0; k < nameCount; k++) {

                        string name = change.Rz("change_columnnames", k);
                        string value = change.Rz("change_columnvalues", k);
                        values.dW(name, value);
                    }
                } else {
                    int keyNameCount = change.BR("change_oldkeys_keynames");
                    int keyValueCount = change.BR("change_oldkeys_keyvalues");
                    flag = keyNameCount == keyValueCount;
                    if (!flag)
                    {
                        throw new Exception("Failed to parse wal2json result, data" + I);

                    }
                    for (int k = 0; k < keyNameCount; k++) {
                        string name = change.Rz("change_oldkeys_keynames", k);
                        string value = change.Rz("change_oldkeys_keyvalues", k);
                        values.dW(name, value);
                    }
                }
            }
        }
    }
}
