/*
 * Sorts positions 0 to n-1 in place through the abstract Compare and Swap callbacks, so a subclass
 * owns the data. Quicksort splits ranges of more than 25 elements, and insertion sort finishes the
 * short ones.
 */
namespace QueryRewriting
{
	internal abstract class IntroSorter
	{
		protected abstract int Compare(int a, int b);

		protected abstract void Swap(int i, int j);

		protected void Sort(int a)
		{
			if (a <= 1)
			{
				return;
			}

			this.QuickSort(0, a - 1);
		}

		private void QuickSort(int i, int j)
		{
			while (j - i > 24)
			{
				int a = i + (j - i) / 2;
				if (this.Compare(i, a) > 0)
				{
					this.Swap(i,
						a);
				}

				if (this.Compare(i, j) > 0)
				{
					this.Swap(i,
						j);
				}

				if (this.Compare(a, j) > 0)
				{
					this.Swap(a,
						j);
				}

				// Median-of-three leaves i ≤ a ≤ j. Parking the pivot at j-1 lets element i and
				// the pivot itself stop the two scans below without bounds checks.
				this.Swap(a, j - 1);
				int left = i;
				int right = j - 1;
				while (true)
				{
					while (this.Compare(++left, j - 1) < 0) { }

					do { } while (this.Compare(--right, j - 1) > 0);

					if (left >= right)
					{
						break;
					}

					this.Swap(left,
						right);
				}

				this.Swap(left, j - 1);
				// Recursing on the smaller side and looping on the larger keeps stack depth
				// logarithmic.
				if (left - i < j - left)
				{
					this.QuickSort(i, left - 1);
					i = left + 1;
				}
				else
				{
					this.QuickSort(left + 1, j);
					j = left - 1;
				}
			}

			this.InsertionSort(i, j);
		}

		private void InsertionSort(int i, int j)
		{
			for (int l = i + 1; l <= j; l++)
			{
				for (int m = l; m > i && this.Compare(m - 1, m) > 0; m--)
				{
					this.Swap(m - 1,
						m);
				}
			}
		}
	}
}
