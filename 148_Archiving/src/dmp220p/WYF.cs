/*
 * Presents a single string value as a one-row result set whose columns are copied from those of a
 * source NC for which uj is true. WO reports a row only once and only when a value is present. Wg
 * returns that value for any index, and lQ reads every column through the base class as type 11.
 */
namespace dmp220p
{
	 internal class WYF : OC
	 {
		 private int kind;
		 private lNK[] columns;
		 private string rowValue; // current value of row
		 /// <summary>
		 /// -1 means the lone row has not been reached yet.
		 /// </summary>
		 private int rowIndex = -1;

		 public WYF(int kind) : this(kind, (NC) null, (string) null)
		 {
		 }

		 public WYF(int kind, NC source, string value)
		 {
			 this.kind = kind;
			 laK<lNK> selected = new laK<lNK>();
			 if (source != null)
			 {
				 for (int i = 0; i < source.D(); i++)
				 {
					 if (source.uj(i))
					 {
						 selected.Add(source.q(i));
					 }
				 }
			 }
			 columns = selected.s(typeof(lNK));
			 rowValue = value;
		 }

		 public override bool We()
		 {
			 bool result = false;
			 return result;
		 }

		 public override bool WO()
		 {
			 bool hasRow;
			 if (rowValue != null)
			 {
				 // Post-increment: the first call compares -1 < 0 and returns true, leaving 0;
				 // every later call compares 0 or more and returns false.
				 hasRow = rowIndex++ < 0;
			 }
			 else
			 {
				 hasRow = false;
			 }
			 return hasRow;
		 }

		 public override bool Wu(int index)
		 {
			 bool result = false;
			 return result;
		 }

		 public override void Wp()
		 {
		 }

		 public override lNK[] WN()
		 {
			 lNK[] result = columns;
			 return result;
		 }

		 public override object Wg(int index)
		 {
			 object value;
			 if (rowValue != null)
			 {
				 // The index is ignored, so every column yields the same converted value.
				 value = Bd.Z(rowValue, 0);
			 }
			 else
			 {
				 value = null;
			 }
			 return value;
		 }

		 public override object lQ(int index, int type)
		 {
			 object value;
			 // Any requested type is read as type 11 through the base class.
			 value = base.lQ(index, 11);
			 return value;
		 }

		 public override int Wm()
		 {
			 int count = columns.Length;
			 return count;
		 }

		 public override int WQ()
		 {
			 int result = kind;
			 return result;
		 }

		 public override void WB(mY value)
		 {
		 }

		 public string T()
		 {
			 string result = rowValue;
			 return result;
		 }
	 }
}
