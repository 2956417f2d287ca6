/*
 * Supplies the CSV pieces to the QjZ base: the insert operation, a QTh operation for two other
 * slots, the "csv" string, and target names from CsvInsertOperation.GetTargetFileName.
 */
using MelmeTro;

namespace dwo230R {
	internal class CsvOperationProvider : QjZ {
		protected internal override MelmeTro.RSBOperation cx() {
			return new CsvInsertOperation();
		}
		protected internal override MelmeTro.RSBOperation cd() {
			return new QTh();
		}
		protected internal override MelmeTro.RSBOperation cZ() {
			return new QTh();
		}
		protected internal override string fl() {
			return "csv";
		}
		protected internal override string nn(MelmeTro.RSBContext d) {
			return CsvInsertOperation.GetTargetFileName(d);
		}
	}
}
