/*
 * Holds the file descriptor shared by the destination-table messages. Also defines TableName, a
 * Protocol Buffer message made of three string fields: the project ID, the dataset ID and the
 * table ID. er(Klv) fills them from a stream by tag, and the copy constructor and LS duplicate
 * them along with unknownFields. Each setter sends its value through Kvu.k before storing it.
 */
using System;

namespace dbo230h {
    /// <summary>Holder for the reflection information of the destination table messages.</summary>
    internal static class DestinationTableReflection {
        /// <summary>
        /// Both TableName and DestinationTableProperties read their Descriptor from this single
        /// field.
        /// </summary>
        private static Kfu descriptor;

        /// <summary>File descriptor of the destination table messages.</summary>
        public static Kfu Descriptor {
            get { return descriptor; }
        }
    }

    /// <summary>Fully qualified name of a table.</summary>
    internal sealed partial class TableName : Klm<TableName>, Klj, IEquatable<TableName>, Klt<TableName> {
        private static readonly Kva<TableName> parser = new Kva<TableName>(() => new TableName());
        private Kvv unknownFields;

        /// <summary>Gets the parser.</summary>
        public static Kva<TableName> Parser {
            get { return parser; }
        }

        /// <summary>Gets the reflection descriptor for this type.</summary>
        public static Kfv Descriptor {
            get { return DestinationTableReflection.Descriptor.G()[0]; }
        }

        /// <summary>
        /// The three IDs start as empty strings, so a message that lacks one of them reads back as
        /// empty, not null.
        /// </summary>
        private string projectId = "";
        private string datasetId = "";
        private string tableId = "";

        public TableName() {
        }

        public TableName(TableName other) : this() {
            // .NET strings are immutable, so copying the references is enough for an independent
            // copy; unknownFields goes through Kvv.X instead.
            projectId = other.projectId;
            datasetId = other.datasetId;
            tableId = other.tableId;
            unknownFields = Kvv.X(other.unknownFields);
        }

        ///<summary>Creates a deep clone of this object.</summary>
        public TableName LS() {
            return new TableName(this);
        }

        /// <summary>The ID of the project containing this table.</summary>
        public string ProjectId {
            get { return projectId; }
            set {
                projectId = Kvu.k(value, "value");
            }
        }

        /// <summary>The ID of the dataset containing this table.</summary>
        public string DatasetId {
            get { return datasetId; }
            set {
                datasetId = Kvu.k(value, "value");
            }
        }

        /// <summary>The ID of the table.</summary>
        public string TableId {
            get { return tableId; }
            set {
                tableId = Kvu.k(value, "value");
            }
        }

        /// <summary>Equality test on <see cref="TableName"/>.</summary>
        public override bool Equals(object other) {
            return Equals(other as TableName);
        }

        /// <summary>Returns a string representation of this object, for debugging.</summary>
        public override string ToString() {
            return Kvh.c(this);
        }

        /// <summary>
        /// Merges data from the given input stream into this table name, as per the
        /// Protocol Buffer specification.
        /// </summary>
        public void er(Klv input) {
            uint tag;
            // Tags follow (field << 3) | wire type, so 10, 18 and 26 are fields 1, 2 and 3, all
            // length-delimited. A field that appears twice keeps its last value, because each case
            // overwrites it through the setter. Other tags go to Kvv.U with unknownFields, and a
            // zero tag ends the loop.
            while ((tag = input.c()) != 0) {
                switch (tag) {
                    default:
                        unknownFields = Kvv.U(unknownFields, input);
                        break;
                    case 10: {
                        ProjectId = input.E();
                        break;
                    }
                    case 18: {
                        DatasetId = input.E();
                        break;
                    }
                    case 26: {
                        TableId = input.E();
                        break;
                    }
                }
            }
        }
    }
}
