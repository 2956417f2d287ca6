/*
 * Presents a wrapped reader's rows under a reshaped column list. The list holds the source columns
 * minus _cdatasync_deleted and change_time, followed by _cdatasync_active, _cdatasync_start and
 * _cdatasync_end. Row movement goes straight to the wrapped reader. Each value read through sg
 * comes from the wrapped reader at the same index and passes through Transform.
 */
using rxo220u;
using rxo220u.sl;
using rxo220u.rxo220u;
using rxo220u.rxo220u.ddt;

namespace rxo220u{
	internal sealed class QA: lO{

	private JGY[] columns;

	private lO inner;

	public QA(lO reader, JOl[] sourceColumns){
		this.inner = reader;
		// Sizing to Length + 1 fits when both excluded columns occur once: 6 source columns keep 4
		// (slots 0-3), and the three added columns take slots 4-6.
		int num = sourceColumns.Length + 1;
		JGY[] array = new JGY[num];
		int num2 = 0;
		for (int i = 0; i < sourceColumns.Length; i++){
			if (!pO.QN("_cdatasync_deleted", sourceColumns[i].T()) && !pO.QN("change_time", sourceColumns[i].T())){
				array[num2] = new JGY(num2, sourceColumns[i].q(), sourceColumns[i].m(), sourceColumns[i].Y(), sourceColumns[i].Y(), sourceColumns[i].T(), sourceColumns[i].T(), sourceColumns[i].C(), sourceColumns[i].A(), sourceColumns[i].U(), sourceColumns[i].E(), sourceColumns[i].l(), false, false, false, true, false, false, false, sourceColumns[i].qC(), sourceColumns[i].qA(), JOG.j(sourceColumns[i]));
				num2++;
			}
		}
		array[num - 3] = new JGY(num - 3, "", "", "", "", "_cdatasync_active", "_cdatasync_active", 3, 0, 2, 0, 0, false, false, false, true, false, false, false, null, null, null);
		array[num - 2] = new JGY(num - 2, "", "", "", "", "_cdatasync_start", "_cdatasync_start", 6, 0, 2, 0, 0, false, false, false, true, false, false, false, null, null, null);
		array[num - 1] = new JGY(num - 1, "", "", "", "", "_cdatasync_end", "_cdatasync_end", 6, 0, 2, 0, 0, false, false, false, true, false, false, false, null, null, null);
		this.columns = array;
	}

	public bool Dc(){
		bool result = this.inner.Dc();
		return	result;
	}

	public bool DB(){
		bool result = this.inner.DB();
		return	result;
	}

	public bool Da(int index){
		bool result = this.inner.Da(index);
		return	result;
	}

	public void Dt(){ }

	public JOl[] DP(){
		JOl[] result = this.columns;
		return	result;
	}

	/// <summary>
	/// Only sg reaches the wrapped reader; DN yields null for every index.
	/// </summary>
	public object DN(int index){
		return	null;
	}

	public object sg(int index, int type){
		object value = this.inner.sg(index, type);
		object result = this.Transform(value, index);
		return	result;
	}

	public int DQ(){
		int result = 0;
		return	result;
	}

	public int Dg(){
		int result = 0;
		return	result;
	}

	public void De(GA listener){ }

	private object Transform(object value, int index){
		// Indexes are not remapped. When the source list ends with _cdatasync_deleted then
		// change_time, the _cdatasync_active slot lines up with the inner _cdatasync_deleted
		// column, so flipping turns a deleted row (true) into inactive (false).
		if (value is bool && pO.QN("_cdatasync_active", this.columns[index].T())){
			value = !(bool)value;
		}
		object result = value;
		return	result;
	}

	}

}
