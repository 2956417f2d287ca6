/*
 * Rewrites and emulates query execution for explain requests, and supplies several row evaluators
 * and a numeric optimizer. The RowEvaluator family folds each incoming value into a per-row state
 * built from two CellMath.u results around a stored value, and two subclasses return the square
 * root of the result; SelectionEvaluator passes values that are not null-only into a SelectionRow.
 * ParameterOptimizer first proposes columns of caller-supplied sample rows, then takes momentum
 * steps along a gradient estimated from CurveFitter, a weighted local linear fit of the scores
 * seen so far. ExplainMode keeps its state in the SQL context: TryStart saves it, CreateCursor
 * answers data source reads with a ResultCursor of synthetic rows, and WrapResults drains the real
 * results and swaps them for a one-row cursor holding the trace text while clearing the state.
 */
namespace QueryRewriting {
   /// <summary>
   /// Evaluator whose per-row state is a CounterRow; ResolveItem, UpdateValue and ExtractValue
   /// override EvaluatorBase members, and ComputeSquareRoot is shared with the square-root
   /// subclasses.
   /// </summary>
   internal class RowEvaluator : EvaluatorBase {
      public RowEvaluator(ExecutionContext context, ColumnDescriptor column, IExecutionContext executionContext) : base(context, column, executionContext) {
      }

      /// <summary>
      /// An index at or past rows.Count yields a fresh CounterRow, which this method does not add
      /// to rows; any smaller index returns the existing entry.
      /// </summary>
      protected override IRowWriter ResolveItem(IRowList2 rows, int index, bool create) {
         IRowWriter row = rows.Count <= index ? new CounterRow() : (IRowWriter)rows.RX(index);
         return row;
      }

      /// <summary>
      /// The order of steps matters: the first CellMath.u call uses the value E() returned before
      /// the update, bm then stores the new value, and the second CellMath.u call uses that new
      /// value. Moving the second call above bm would feed both calls the old value.
      /// </summary>
      protected override IDataValue UpdateValue(IRowWriter row, IDataValue value) {
         CounterRow counter = (CounterRow)row;
         // The value from wa() is raised by one before it goes with delta into CellMath.k, so a
         // row where wa() gives 0 passes 1.
         long count = counter.wa();
         ++count;
         IDataValue mean = counter.E();
         IDataValue delta = CellMath.u(value, mean, this.j());
         mean = CellMath.r(mean, CellMath.k(delta, count), this.j());
         counter.bm(mean);
         IDataValue newDelta = CellMath.u(value, mean, this.j());
         object first = delta.GetRawValue();
         object second = newDelta.GetRawValue();
         IDataValue product;
         // Both raw values must be decimal for a decimal product; if either is not, both are
         // widened to double, so decimal 0.5 times double 2.0 gives double 1.0.
         if(first is decimal && second is decimal) {
            product = new ConstantCell(((decimal)first * (decimal)second));
         } else {
            double left = first is decimal ? decimal.ToDouble((decimal)first) : (double)first;
            double right = second is decimal ? decimal.ToDouble((decimal)second) : (double)second;
            product = new ConstantCell(left * right);
         }

         // When the row has only a null key the product becomes the state as it is; otherwise it
         // is merged with the row through CellMath.r, and the raw value of that result is stored.
         row.SetState(row.HasOnlyNullKey() ? product.GetRawValue() : CellMath.r(row, product, this.j()).GetRawValue());
         row.wm();
         return row;
      }

      protected override object ExtractValue(IDataValue value) {
         object result = value.GetRawValue();
         return result;
      }

      /// <summary>
      /// A value with only a null key gives null. A decimal goes through double for Math.Sqrt and
      /// is cast back, so decimal 9 gives decimal 3 and double 2.25 gives double 1.5; precision
      /// beyond double is lost on the way.
      /// </summary>
      protected object ComputeSquareRoot(IDataValue value) {
         object result;
         if(value.HasOnlyNullKey()) {
            result = null;
         } else {
            object raw = value.GetRawValue();
            if(raw is decimal) {
               result = (decimal)System.Math.Sqrt(decimal.ToDouble((decimal)raw));
            } else {
               result = System.Math.Sqrt((double)raw);
            }
         }

         return result;
      }
   }

   /// <summary>
   /// RowEvaluator with a different offset count; update and extraction are inherited unchanged.
   /// </summary>
   internal class OffsetRowEvaluator : RowEvaluator {
      public OffsetRowEvaluator(ExecutionContext context, ColumnDescriptor column, IExecutionContext executionContext) : base(context, column, executionContext) {
      }

      /// <summary>
      /// Returns one less than wa() for the row, so 5 gives 4.
      /// </summary>
      protected override long GetOffsetCount(IRowWriter row) {
         long count = row.wa() - 1L;
         return count;
      }
   }

   /// <summary>
   /// Combines the reduced offset count of OffsetRowEvaluator with square-root extraction, so a
   /// null-key value still yields null.
   /// </summary>
   internal class SqrtOffsetEvaluator : OffsetRowEvaluator {
      public SqrtOffsetEvaluator(ExecutionContext context, ColumnDescriptor column, IExecutionContext executionContext) : base(context, column, executionContext) {
      }

      protected override object ExtractValue(IDataValue value) {
         object result = this.ComputeSquareRoot(value);
         return result;
      }
   }

   /// <summary>
   /// Keeps RowEvaluator's offset count but extracts the square root of the value through
   /// ComputeSquareRoot.
   /// </summary>
   internal class SqrtRowEvaluator : RowEvaluator {
      public SqrtRowEvaluator(ExecutionContext context, ColumnDescriptor column, IExecutionContext executionContext) : base(context, column, executionContext) {
      }

      protected override object ExtractValue(IDataValue value) {
         object result = this.ComputeSquareRoot(value);
         return result;
      }
   }

   /// <summary>
   /// Keeps per-row SelectionRow state and reports a fixed maximum depth of 16 through GetMaxDepth.
   /// </summary>
   internal class SelectionEvaluator : RowProcessor {
      public SelectionEvaluator(ExecutionContext context, ColumnDescriptor column, IExecutionContext executionContext) : base(context, column, executionContext) {
      }

      /// <summary>
      /// Same lookup as RowEvaluator.ResolveItem: an index at or past rows.Count yields a new
      /// SelectionRow that is not added to the list.
      /// </summary>
      protected override IRowWriter ResolveItem(IRowList2 rows, int index, bool create) {
         IRowWriter row = rows.Count <= index ? new SelectionRow() : (IRowWriter)rows.RX(index);
         return row;
      }

      /// <summary>
      /// A value with only a null key leaves the row untouched; any other value is passed to the
      /// row's k together with C().x() and j(). Both branches return the same row object, so the
      /// result does not show whether the value was applied.
      /// </summary>
      protected override IDataValue UpdateValue(IRowWriter row, IDataValue value) {
         IDataValue result;
         if(!value.HasOnlyNullKey()) {
            ((SelectionRow)row).k(value, this.C().x(), this.j());
            result = row;
         } else {
            result = row;
         }

         return result;
      }

      public override int GetMaxDepth() {
         int depth = 16;
         return depth;
      }
   }

   /// <summary>
   /// Proposes parameter vectors for a caller that reports a score for each one. SetSampleRows must
   /// run before Iterate, because until the fitter holds minSamples scores each Iterate call loads
   /// the next sample column, and sampleRows is set only in SetSampleRows.
   /// </summary>
   internal sealed class ParameterOptimizer {
      private CurveFitter fitter;
      /// <summary>
      /// Deep copy of the caller's rows; row r supplies parameters[r] whenever a column is loaded.
      /// </summary>
      private double[][] sampleRows;
      private readonly int minSamples;
      /// <summary>
      /// Column of sampleRows currently loaded into parameters; it advances by one on each seeding
      /// call.
      /// </summary>
      private int columnIndex;
      private double[] parameters;
      /// <summary>
      /// Momentum term, allocated as zeros on the first fitted step and carried between calls.
      /// </summary>
      private double[] velocity;
      /// <summary>
      /// Previous gradient estimate, blended into the next one with weight gradientSmoothing.
      /// </summary>
      private double[] gradient;
      /// <summary>
      /// With momentum 0.8 and learningRate 0.5, each fitted step sets velocity to 0.8 times the
      /// old velocity minus 0.5 times the gradient; gradientStep is the half-width of the finite
      /// difference.
      /// </summary>
      private static double learningRate = 0.5D;
      private static double momentum = 0.8D;
      private static double gradientSmoothing = 0.1D;
      private static double gradientStep = 0.1D;

      /// <summary>
      /// parameterCount fixes the vector length; Iterate only adopts a caller vector of that same
      /// length. minSamples both gates fitting and sets the fitter's starting neighbour count.
      /// </summary>
      public ParameterOptimizer(int parameterCount, int minSamples) {
         this.parameters = new double[parameterCount];
         this.minSamples = minSamples;
         this.fitter = new CurveFitter(minSamples);
      }

      /// <summary>
      /// Returns firstFactor times first minus secondFactor times second, element by element, so a
      /// secondFactor of -1 adds. The length comes from first, and second must be at least that
      /// long. Example: 0.8 times [1, 2] minus 0.5 times [2, 0] gives [-0.2, 1.6].
      /// </summary>
      public static double[] CombineVectors(double firstFactor, double[] first, double secondFactor, double[] second) {
         double[] combined = new double[first.Length];

         for(int index = 0; index < first.Length; ++index) {
            combined[index] = firstFactor * first[index] - secondFactor * second[index];
         }

         double[] result = combined;
         return result;
      }

      /// <summary>
      /// Estimates each partial derivative by a central difference, predicting at point plus and
      /// minus step along one axis, then blends it with the previous estimate; each call makes two
      /// Predict calls per coordinate. Example: upper 3.2, lower 3.0 and step 0.1 give slope 1.0,
      /// and with smoothing 0.1 and previous 0.5 the entry is 0.05 + 0.9 = 0.95.
      /// </summary>
      private static double[] ComputeGradient(IStatistics model, double[] point, double step, double[] previous, double smoothing) {
         int size = point.Length;
         double[] gradient = new double[size];

         double slope;
         double lower;
         for(int index = 0; index < size; ++index) {
            // Separate clones keep point itself unchanged while the two probes shift the same
            // coordinate in opposite directions.
            double[] forward = (double[])point.Clone();
            double[] backward = (double[])point.Clone();
            forward[index] += step;
            backward[index] -= step;
            double upper = model.Predict(forward);
            lower = model.Predict(backward);
            slope = (upper - lower) / (2.0D * step);
            gradient[index] = smoothing * previous[index] + (1.0D - smoothing) * slope;
         }

         double[] result = gradient;
         return result;
      }

      /// <summary>
      /// Copies one column of the sample rows into parameters, one row per parameter, so the number
      /// of sample rows must not exceed parameters.Length and column must lie inside every row.
      /// </summary>
      private void LoadColumn(int column) {
         for(int row = 0; row < this.sampleRows.Length; ++row) {
            this.parameters[row] = this.sampleRows[row][column];
         }

      }

      /// <summary>
      /// Throws for any row shorter than minSamples, which guarantees that columns 0 through
      /// minSamples - 1, the ones Iterate loads while seeding, exist in every row.
      /// </summary>
      public void SetSampleRows(double[][] rows) {
         this.sampleRows = new double[rows.Length][];

         int row;
         int length;
         for(row = 0; row < this.sampleRows.Length; ++row) {
            length = rows[row].Length;
            if(length < this.minSamples) {
               throw ExceptionFactory.r(new EvdeFen.Sql.ErrorRecord("Incorrect optimization parameters."));
            }

            this.sampleRows[row] = new double[length];

            for(int column = 0; column < length; ++column) {
               this.sampleRows[row][column] = rows[row][column];
            }
         }

         // Column 0 becomes the current proposal before any score arrives.
         this.columnIndex = 0;
         this.LoadColumn(this.columnIndex);
      }

      /// <summary>
      /// Records score for the current parameters, then picks the next proposal. Example with
      /// minSamples 3: the first two calls return columns 1 and 2 of the sample rows, and from the
      /// third call on each return is a fitted momentum step.
      /// </summary>
      public double[] Iterate(double score, double[] current) {
         if(current != null && current.Length == this.parameters.Length) {
            // The caller's array itself is kept, so a following seeding call writes the next
            // column into it through LoadColumn; a null or wrong-length vector is ignored and the
            // score goes to the current parameters.
            this.parameters = current;
         }

         if(this.fitter.AddSample(this.parameters, score) < this.minSamples) {
            this.LoadColumn(++this.columnIndex);
            return this.parameters;
         } else {
            if(this.velocity == null) {
               this.velocity = new double[this.parameters.Length];
            }

            if(this.gradient == null) {
               this.gradient = new double[this.parameters.Length];
            }

            // The gradient comes from the fitter's local linear model of past scores, not from the
            // scoring function itself.
            this.gradient = ComputeGradient(this.fitter, this.parameters, gradientStep, this.gradient, gradientSmoothing);
            this.velocity = CombineVectors(momentum, this.velocity, learningRate, this.gradient);
            // A secondFactor of -1 turns CombineVectors into a sum, so this is parameters plus
            // velocity; with zero velocity and a gradient entry of 2, velocity becomes -1 and that
            // parameter drops by 1.
            this.parameters = CombineVectors(1.0D, this.parameters, -1.0D, this.velocity);
            return this.parameters;
         }
      }
   }

   /// <summary>
   /// Predicts a score for a point by fitting a weighted linear model with intercept to the stored
   /// samples nearest that point and evaluating the model there.
   /// </summary>
   internal sealed class CurveFitter : IStatistics {
      private ValueList<CurveSample> samples;
      /// <summary>
      /// Number of nearest samples used per fit; it starts at the constructor value, and AddSample
      /// may raise it, but never above 4.
      /// </summary>
      private int neighbourCount;
      /// <summary>
      /// Added to the normal-matrix diagonal and to each distance before inversion, so a zero
      /// distance does not divide by zero.
      /// </summary>
      private static double regularization = 1.0E-8D;

      public CurveFitter(int neighbourCount) {
         this.samples = new ValueList<CurveSample>();
         this.neighbourCount = neighbourCount;
      }

      /// <summary>
      /// Stores a copy of features with target and returns lK() afterwards. When lK() exceeds
      /// neighbourCount but is at most 4, neighbourCount follows it: from a start of 2, values 3
      /// and 4 raise it to 3 and 4, and 5 leaves it at 4; a start of 4 or more never changes.
      /// </summary>
      public int AddSample(double[] features, double target) {
         this.samples.Add(new CurveSample(features, target));
         if(this.samples.lK() > this.neighbourCount && this.samples.lK() <= 4) {
            this.neighbourCount = this.samples.lK();
         }

         int count = this.samples.lK();
         return count;
      }

      /// <summary>
      /// Sums squared coordinate differences over the sample's feature length, and point must be at
      /// least that long. No root is taken, so [0, 0] against [3, 4] gives 25.
      /// </summary>
      private static double SquaredDistance(CurveSample sample, double[] point) {
         double sum = 0.0D;

         for(int index = 0; index < sample.Features.Length; ++index) {
            double difference = sample.Features[index] - point[index];
            sum += difference * difference;
         }

         double result = sum;
         return result;
      }

      /// <summary>
      /// Builds the weighted normal equations, X transposed W X on the left and X transposed W y on
      /// the right. Each design row already ends with 1, so size is dimensions plus one and the
      /// last coefficient is the intercept.
      /// </summary>
      private static double[] SolveWeightedLeastSquares(double[][] design, double[] targets, int dimensions, double[] weights) {
         int size = dimensions + 1;
         double[][] normal = new double[size][];

         int index;
         for(index = 0; index < size; ++index) {
            normal[index] = new double[size];
         }

         double[] rightSide = new double[size];

         for(int row = 0; row < design.Length; ++row) {
            double[] features = design[row];
            double weight = weights[row];

            for(int first = 0; first < size; ++first) {
               for(int second = 0; second < size; ++second) {
                  normal[first][second] += weight * features[first] * features[second];
               }

               rightSide[first] += weight * features[first] * targets[row];
            }
         }

         // Adding regularization to every diagonal entry keeps the system from being exactly
         // singular when the neighbours are collinear.
         for(index = 0; index < dimensions + 1; ++index) {
            normal[index][index] += regularization;
         }

         double[] result = SolveLinearSystem(normal, rightSide, size);
         return result;
      }

      /// <summary>
      /// Solves matrix times x equals rightSide by Gauss-Jordan elimination with partial pivoting
      /// on an augmented copy, so neither input changes. Each pass swaps in the row with the
      /// largest absolute entry in the current column, scales it so the pivot is 1 and clears that
      /// column in every other row; the last column then holds x. Example: [[2, 0], [0, 4]] with
      /// right side [2, 8] gives [1, 2].
      /// </summary>
      private static double[] SolveLinearSystem(double[][] matrix, double[] rightSide, int size) {
         double[][] augmented = new double[size][];

         int row;
         for(row = 0; row < size; ++row) {
            augmented[row] = new double[size + 1];
         }

         int other;
         for(row = 0; row < size; ++row) {
            for(other = 0; other < size; ++other) {
               augmented[row][other] = matrix[row][other];
            }

            augmented[row][size] = rightSide[row];
         }

         for(row = 0; row < size; ++row) {
            int pivot = row;

            for(other = row + 1; other < size; ++other) {
               if(System.Math.Abs(augmented[other][row]) > System.Math.Abs(augmented[pivot][row])) {
                  pivot = other;
               }
            }

            double[] swap = augmented[row];
            augmented[row] = augmented[pivot];
            augmented[pivot] = swap;
            double divisor = augmented[row][row];
            // A pivot below 1e-12 in magnitude, even after choosing the largest candidate, ends
            // the fit with an error instead of dividing by nearly zero.
            if(System.Math.Abs(divisor) < 1.0E-12D) {
               throw ExceptionFactory.r(new EvdeFen.Sql.ErrorRecord("Singular optimization matrix."));
            }

            // Entries to the left of column row are already zero in this row, so scaling and
            // elimination start at row.
            for(other = row; other < size + 1; ++other) {
               augmented[row][other] /= divisor;
            }

            for(other = 0; other < size; ++other) {
               if(other != row) {
                  double factor = augmented[other][row];

                  for(int column = row; column < size + 1; ++column) {
                     augmented[other][column] -= factor * augmented[row][column];
                  }
               }
            }
         }

         double[] solution = new double[size];

         for(other = 0; other < size; ++other) {
            solution[other] = augmented[other][size];
         }

         double[] result = solution;
         return result;
      }

      /// <summary>
      /// Predict passes a squared distance, so the weight falls with the square of the distance:
      /// distance 2 (squared 4) gives about 0.25, and an exact match gives about 1e8 instead of
      /// infinity.
      /// </summary>
      private static double InverseDistanceWeight(double distance) {
         double weight = 1.0D / (distance + regularization);
         return weight;
      }

      /// <summary>
      /// Throws when lK() is below neighbourCount. Otherwise passes the stored list to ii with a
      /// SampleComparer for point, fits a weighted linear model to the first neighbourCount
      /// entries, and evaluates it at point.
      /// </summary>
      public double Predict(double[] point) {
         if(this.samples.lK() < this.neighbourCount) {
            throw ExceptionFactory.r(new EvdeFen.Sql.ErrorRecord("Insufficient optimization data."));
         } else {
            ValueList<CurveSample> nearest = this.samples;
            nearest.ii(new CurveFitter.SampleComparer(point));
            // Beyond 100 entries the field itself is replaced by a new list from GetRange(0, 100)
            // on j(), so the cap persists across calls and later AddSample calls add to that
            // shorter list.
            if(nearest.lK() > 100) {
               this.samples = new ValueList<CurveSample>(nearest.j().GetRange(0, 100));
               nearest = this.samples;
            }

            // The neighbour subset is a separate list, so this.samples keeps every retained
            // sample.
            if(nearest.lK() > this.neighbourCount) {
               nearest = new ValueList<CurveSample>(nearest.j().GetRange(0, this.neighbourCount));
            }

            int dimensions = point.Length;
            double[][] design = new double[this.neighbourCount][];

            int column;
            for(column = 0; column < this.neighbourCount; ++column) {
               design[column] = new double[dimensions + 1];
            }

            double[] targets = new double[this.neighbourCount];
            double[] weights = new double[this.neighbourCount];

            // After the inner loop column equals dimensions, so the line that stores 1.0 fills the
            // last slot of the design row, the intercept column.
            for(int row = 0; row < this.neighbourCount; ++row) {
               CurveSample sample = nearest.RX(row);
               double distance = 0.0D;

               for(column = 0; column < dimensions; ++column) {
                  double difference = sample.Features[column] - point[column];
                  distance += difference * difference;
                  design[row][column] = sample.Features[column];
               }

               // Closer samples get larger weights, so the fit is most accurate near point.
               weights[row] = InverseDistanceWeight(distance);
               design[row][column] = 1.0D;
               targets[row] = sample.Target;
            }

            double[] coefficients = SolveWeightedLeastSquares(design, targets, dimensions, weights);
            double prediction = 0.0D;

            // The loop also ends with column at dimensions, so the following line adds the
            // intercept coefficient. Example in one dimension: coefficients [2, 1] at point [3]
            // predict 7.
            for(column = 0; column < dimensions; ++column) {
               prediction += coefficients[column] * point[column];
            }

            prediction += coefficients[column];
            double result = prediction;
            return result;
         }
      }

      /// <summary>
      /// Orders samples by squared distance to the target, nearest first; equal distances compare
      /// as 0, and so does any comparison involving NaN, since neither less-than nor greater-than
      /// holds.
      /// </summary>
      private sealed class SampleComparer : System.Collections.Generic.IComparer<CurveSample> {
         private readonly double[] target;

         public SampleComparer(double[] target) {
            this.target = target;
         }

         public int Compare(CurveSample first, CurveSample second) {
            double firstDistance = CurveFitter.SquaredDistance(first, this.target);
            double secondDistance = CurveFitter.SquaredDistance(second, this.target);
            int result = firstDistance < secondDistance ? -1 : (firstDistance > secondDistance ? 1 : 0);
            return result;
         }
      }
   }

   /// <summary>
   /// Pairs a feature vector with its score. The constructor clones features because
   /// ParameterOptimizer writes new columns into its parameter array in place, and a shared array
   /// would silently change stored samples.
   /// </summary>
   internal sealed class CurveSample {
      public readonly double[] Features;
      public readonly double Target;

      public CurveSample(double[] features, double target) {
         this.Features = (double[])features.Clone();
         this.Target = target;
      }
   }

   /// <summary>
   /// Read-only cursor over rowCount synthetic rows whose values are derived from row and column
   /// indexes. Position -1 means before the first row, and after Close every move returns false and
   /// every read returns null.
   /// </summary>
   internal class ResultCursor : DataReaderWrapper {
      private ColumnDescriptor[] columns;
      private int rowCount;
      private int position = -1;
      private bool closed = false;

      public ResultCursor(ColumnDescriptor[] columns, int rowCount) {
         // A null column array becomes empty and a negative row count becomes 0, so the other
         // members never meet null columns or negative counts.
         this.columns = columns != null ? columns : new ColumnDescriptor[0];
         this.rowCount = System.Math.Max(rowCount, 0);
      }

      public ColumnDescriptor[] GetItems() {
         ColumnDescriptor[] result = this.columns;
         return result;
      }

      public int GetItemCount() {
         int count = this.columns.Length;
         return count;
      }

      /// <summary>
      /// Stops on the last row instead of moving past it, so once a row has been reached the
      /// position stays between 0 and rowCount - 1.
      /// </summary>
      public bool MoveNext() {
         bool moved;
         if(this.closed) {
            moved = false;
         } else if(this.position + 1 >= this.rowCount) {
            moved = false;
         } else {
            ++this.position;
            moved = true;
         }

         return moved;
      }

      /// <summary>
      /// From the first row this goes back to -1 and returns false; from -1 it stays at -1.
      /// </summary>
      public bool MovePrevious() {
         bool moved;
         if(this.closed) {
            moved = false;
         } else if(this.position - 1 < 0) {
            this.position = -1;
            moved = false;
         } else {
            --this.position;
            moved = true;
         }

         return moved;
      }

      /// <summary>
      /// A negative row counts as a move to before the first row and returns true; a row at or past
      /// rowCount leaves the position unchanged and returns false.
      /// </summary>
      public bool SeekTo(int row) {
         bool moved;
         if(this.closed) {
            moved = false;
         } else if(row < 0) {
            this.position = -1;
            moved = true;
         } else if(row >= this.rowCount) {
            moved = false;
         } else {
            this.position = row;
            moved = true;
         }

         return moved;
      }

      /// <summary>
      /// Returns null when closed, when not on a row, for an out-of-range column, and for every
      /// cell where position plus column is not a multiple of 3; for example row 0 has values in
      /// columns 0 and 3, and row 1 in column 2. The column size is passed as the type code, and a
      /// null descriptor gives code 16 with name C plus the column index.
      /// </summary>
      public object GetValue(int column) {
         object value;
         if(this.closed) {
            value = null;
         } else if(this.position < 0 || this.position >= this.rowCount) {
            value = null;
         } else if(column >= 0 && column < this.columns.Length) {
            if((this.position + column) % 3 != 0) {
               value = null;
            } else {
               ColumnDescriptor descriptor = this.columns[column];
               int dataType = descriptor == null ? 16 : descriptor.GetColumnSize();
               string name = descriptor != null && descriptor.GetNativeTypeName() != null ? descriptor.GetNativeTypeName() : "C" + column;
               value = this.CreateValue(dataType, name, this.position, column);
            }
         } else {
            value = null;
         }

         return value;
      }

      /// <summary>
      /// The row argument is not used; the value comes from the current position.
      /// </summary>
      public object ReadValue(int column, int row) {
         object value = this.GetValue(column);
         return value;
      }

      public int GetStartIndex() {
         int start = 0;
         return start;
      }

      public void Close() {
         this.closed = true;
      }

      public void Attach(IHashSink sink) {
      }

      private static long unixEpochTicks = 621355968000000000L;

      /// <summary>
      /// Multiplies by 10,000, the number of DateTime ticks per millisecond, and adds
      /// unixEpochTicks, so 1 ms maps to unixEpochTicks plus 10,000.
      /// </summary>
      private static long ToTicks(long milliseconds) {
         long ticks = milliseconds * 10000L + unixEpochTicks;
         return ticks;
      }

      /// <summary>
      /// Derives a value from the type code, row and column. For row 2, column 3: code 12 gives
      /// 203, codes 8 and 15 give 3.3, codes 7 and 21 give decimal 33, code 3 gives false and codes
      /// 10, 11 and 14 give int 5. Codes 5, 6 and 17 build DateTimeParameterValue from
      /// ArrayUtil.h() plus an offset, code 1 goes through StringUtil.hc, and other codes give text
      /// such as C0_R2.
      /// </summary>
      protected virtual object CreateValue(int dataType, string name, int row, int column) {
         object value;
         switch(dataType) {
         case 3:
            value = (row + column) % 2 == 0;
            break;
         case 10:
         case 11:
         case 14:
            value = row + column;
            break;
         case 12:
            value = row * 100L + column;
            break;
         case 8:
         case 15:
            value = (double)row + 1.0D + (double)column / 10.0D;
            break;
         case 7:
         case 21:
            value = new decimal((double)((row + 1) * 10 + column));
            break;
         case 5:
            // 86,400,000 ms is one day, so each row's date is one day after the previous one;
            // Nc(1) is applied only here and Nc(2) only for code 17.
            long dateTicks = ToTicks(ArrayUtil.h() + (long)row * 86400000L);
            DateTimeParameterValue date = new DateTimeParameterValue(dateTicks);
            date.Nc(1);
            value = date;
            break;
         case 6:
            long timestampTicks = ToTicks(ArrayUtil.h() + (long)(row + column) * 1000L);
            value = new DateTimeParameterValue(timestampTicks);
            break;
         case 17:
            long timeTicks = ToTicks(ArrayUtil.h() + (long)(row + column) * 1000L);
            DateTimeParameterValue time = new DateTimeParameterValue(timeTicks);
            time.Nc(2);
            value = time;
            break;
         case 1:
            value = StringUtil.hc(name + "_R" + row);
            break;
         default:
            value = name + "_R" + row;
            break;
         }

         return value;
      }
   }

   internal partial class ExplainMode {
      /// <summary>
      /// Taken from the statement's IsAnalyze; IsVerbose reports it and CreateExporter passes it to
      /// SetSuspended.
      /// </summary>
      private bool verbose;
      /// <summary>
      /// Number of synthetic rows for emulated reads; ParseRowCount only yields positive values.
      /// </summary>
      private int rowCount;
      /// <summary>
      /// Decides which column source CreateCursor tries first; false here, so table metadata is
      /// tried before the inner query is run.
      /// </summary>
      private bool preferInnerQuery;
      private readonly ExplainMode.ExplainFormat format;
      private readonly string fileName;

      /// <summary>
      /// Option parsing runs here, so an invalid EmulatedRowCount throws from TryStart before
      /// anything is recorded or saved.
      /// </summary>
      private ExplainMode(ExplainStatement3 statement) {
         this.format = ParseFormat(statement);
         this.fileName = GetFileName(statement);
         this.verbose = statement != null && statement.IsAnalyze();
         this.rowCount = ParseRowCount(statement);
         this.preferInnerQuery = false;
      }

      /// <summary>
      /// Returns false without changes when the context already holds a state, so explain mode
      /// cannot nest. The new state is saved only after ExecutionModel.TryRecordStatement accepts
      /// it; a refusal leaves the context without state.
      /// </summary>
      public static bool TryStart(ExplainStatement3 statement, ISqlContext context) {
         ExplainMode state = GetState(context);
         bool started;
         if(state != null) {
            started = false;
         } else {
            state = new ExplainMode(statement);
            if(!ExecutionModel.TryRecordStatement(context, state)) {
               started = false;
            } else {
               SaveState(context, state);
               started = true;
            }
         }

         return started;
      }

      /// <summary>
      /// Without state the results pass through unchanged. With state, rows are read until MoveNext
      /// returns false and the reader is closed, with any error ignored, before the trace text is
      /// taken; the caller gets a one-row cursor holding that text, or an empty string when none
      /// exists. The state is cleared in finally, so explain mode ends here even if reading the
      /// trace fails.
      /// </summary>
      public static DataReaderWrapper WrapResults(ISqlContext context, DataReaderWrapper results) {
         ExplainMode state = GetState(context);
         DataReaderWrapper wrapped;
         if(state == null) {
            wrapped = results;
         } else {
            if(results != null) {
               try {
                  while(results.MoveNext()) {
                     ;
                  }

                  results.Close();
               } catch (System.Exception) {
               }
            }

            try {
               ITextSource trace = ExecutionModel.GetCurrentTraceResult();
               string planText = trace == null ? null : trace.GetText();
               if(planText == null) {
                  planText = "";
               }

               wrapped = new ExplainMode.ExplainPlanCursor(planText);
            } finally {
               ClearState(context);
            }
         }

         return wrapped;
      }

      /// <summary>
      /// Concatenates the thread name and managed id; a null name adds nothing, so an unnamed
      /// thread with id 7 gives 7 and a thread named Worker gives Worker7.
      /// </summary>
      public static string GetThreadKey() {
         string key = System.Threading.Thread.CurrentThread.Name + System.Threading.Thread.CurrentThread.ManagedThreadId.ToString();
         return key;
      }

      /// <summary>
      /// State lives under one fixed key in the store reached through context.pJ().r(); a missing
      /// context or pJ() gives null, and so does a stored value of any other type.
      /// </summary>
      public static ExplainMode GetState(ISqlContext context) {
         ExplainMode state;
         if(context != null && context.pJ() != null) {
            object stored = context.pJ().r().GetValue("ExplainModeStateStoreKey");
            state = stored is ExplainMode ? (ExplainMode)stored : null;
         } else {
            state = null;
         }

         return state;
      }

      /// <summary>
      /// With no context or no pJ() nothing is saved, and GetState will then report explain mode as
      /// inactive.
      /// </summary>
      public static void SaveState(ISqlContext context, ExplainMode state) {
         if(context != null && context.pJ() != null) {
            context.pJ().r().SetValue("ExplainModeStateStoreKey", state);
         }
      }

      public static void ClearState(ISqlContext context) {
         if(context != null && context.pJ() != null) {
            context.pJ().r().RemoveValue("ExplainModeStateStoreKey");
         }
      }

      public static bool IsActive(ISqlContext context) {
         bool active = GetState(context) != null;
         return active;
      }

      public static bool IsVerbose(ISqlContext context) {
         ExplainMode state = GetState(context);
         bool verbose = state != null && state.verbose;
         return verbose;
      }

      /// <summary>
      /// Only the object from statement.j() is inspected; a null statement or a null object means
      /// no emulation.
      /// </summary>
      public static bool RequiresEmulation(QueryDefinition statement) {
         bool required;
         if(statement == null) {
            required = false;
         } else {
            DbObject target = statement.j();
            required = target != null && ReferencesEmulatedSource(target.GetIdentifier());
         }

         return required;
      }

      /// <summary>
      /// Recurses through nested mapping specs, ending with false on a null source. The ww, wc and
      /// DefaultValues2.F branches return true on success; when any of them fails, control falls
      /// through to the last check, which recurses into q().E() only if wp() holds.
      /// </summary>
      private static bool ReferencesEmulatedSource(MappingSpec source) {
         bool result;
         if(source == null) {
            result = false;
            return result;
         } else if(source.ww()) {
            if(ReferencesEmulatedSource(source.o())) {
               result = true;
               return result;
            }
         } else if(source.wc()) {
            SourceItem item = source.k();
            if(ReferencesEmulatedSource(item == null ? null : item.GetIdentifier())) {
               result = true;
               return result;
            }
         } else if(DefaultValues2.F(source.j(), source.L(), source.M())) {
            result = true;
            return result;
         }

         result = source.wp() && ReferencesEmulatedSource(source.q().E());
         return result;
      }

      /// <summary>
      /// Replaces the statement only when query.B() is set and its B() is true, the config reader
      /// is a ConfigSource and RewriteExplainPlans is on, which defaults to off. A rewrite equal to
      /// the query under Equals is dropped; otherwise the new IOptions keeps statementInfo.D() from
      /// the old one.
      /// </summary>
      public static void ApplyRewrite(ISqlContext context) {
         if(context != null && context.pw() != null) {
            IOptions statementInfo = context.pw();
            QueryDefinition query = statementInfo.k();
            if(query != null && query.B() != null && query.B().B()) {
               ConfigReader reader = context.pl();
               if(reader is ConfigSource) {
                  ConfigSource settings = (ConfigSource)reader;
                  if(settings.dy(ConnectionFlag.RewriteExplainPlans, false)) {
                     QueryDefinition rewritten = PlanRewriter.D(query, settings.UX());
                     if(rewritten != null && !rewritten.Equals(query)) {
                        context.lQ(new IOptions(rewritten, statementInfo.D()));
                     }
                  }
               }
            }
         }
      }

      /// <summary>
      /// Prefers column metadata from the config reader for the selected table and maps the select
      /// list onto it. On any exception, or when that metadata is missing or empty, it falls back
      /// to descriptors built from the select list alone, and to an empty array when there is no
      /// select list.
      /// </summary>
      public static ColumnDescriptor[] BuildColumns(ISqlContext context) {
         ColumnDescriptor[] columns = new ColumnDescriptor[0];
         ColumnDescriptor[] result;
         if(context != null && context.pw() != null && context.pw().k() != null && context.pw().k().B() != null) {
            SelectStatement2 select = (SelectStatement2)context.pw().k().B();
            ColumnCollection<NamedReference> selected = select.GetDefinitionColumns();

            try {
               MappingSpec table = select.GetIdentifier();
               ConfigReader reader = context.pl();
               if(table != null && table.wL() && reader != null) {
                  result = reader.Kd(table.j(), table.L(), table.M());
                  if(result != null && result.Length > 0) {
                     if(selected != null && selected.j() > 0) {
                        ValueList<ColumnDescriptor> expanded = new ValueList<ColumnDescriptor>();
                        int ordinal = 0;

                        int index;
                        for(int position = 0; position < selected.j(); ++position) {
                           NamedReference item = selected.N(position);
                           // A named column takes the metadata column whose native type name or
                           // base column name matches, or a new descriptor from its name and
                           // alias; a computed column or a star expands to every metadata column.
                           // Ordinals run through the expansion, so a, * over columns x and y
                           // numbers a 0, x 1 and y 2.
                           if(!(item is ComputedColumn) && !IdentifierUtils.C(item.GetName(), "*")) {
                              ColumnDescriptor match = null;

                              for(index = 0; index < result.Length; ++index) {
                                 ColumnDescriptor candidate = result[index];
                                 if(IdentifierUtils.C(candidate.GetNativeTypeName(), item.GetName()) || IdentifierUtils.C(candidate.GetBaseColumnName(), item.GetName())) {
                                    match = candidate;
                                    break;
                                 }
                              }

                              ColumnDescriptor column = match == null ? new ColumnDescriptor(item.GetName(), item.GetAlias()) : match;
                              expanded.Add(ErrorInfo.FromErrorData(ordinal++, table.M(), table.v(), item.GetName(), item.GetAlias(), column));
                           } else {
                              for(index = 0; index < result.Length; ++index) {
                                 expanded.Add(ErrorInfo.FromErrorData(ordinal++, table.M(), table.v(), result[index].GetNativeTypeName(), result[index].GetNativeTypeName(), result[index]));
                              }
                           }
                        }

                        columns = expanded.D(typeof(ColumnDescriptor));
                        result = columns;
                        return result;
                     }

                     // With an empty select list the metadata array is returned as it came from
                     // the reader.
                     return result;
                  }
               }
            } catch (System.Exception) {
            }

            // Fallback: one descriptor per select item in order, with the owner's names added when
            // GetOwner() returns one.
            if(selected != null && selected.j() > 0) {
               columns = new ColumnDescriptor[selected.j()];

               for(int position = 0; position < selected.j(); ++position) {
                  NamedReference item = selected.N(position);
                  ColumnDescriptor column = new ColumnDescriptor(item.GetName(), item.GetAlias());
                  column = new ColumnDescriptor(position, column);
                  MappingSpec owner = item.GetOwner();
                  if(owner != null) {
                     column = new ColumnDescriptor(position, owner.M(), owner.v(), column);
                  }

                  columns[position] = column;
               }
            }

            result = columns;
         } else {
            result = columns;
         }

         return result;
      }

      /// <summary>
      /// Runs the real query only for its column list, with the explain state removed from the
      /// context, so GetState and IsActive report no explain mode during that run. The saved state
      /// is put back in finally even on failure, the reader is closed when one was returned, and
      /// errors yield an empty array.
      /// </summary>
      public static ColumnDescriptor[] RunInnerQuery(IDataSource source, ISqlContext context, CommandParameters parameters, int flags) {
         ColumnDescriptor[] columns = null;
         if(source != null && context != null && context.pJ() != null) {
            ExplainMode saved = GetState(context);

            DataReaderWrapper reader;
            try {
               try {
                  ClearState(context);
                  // When HasFlagTwo is false the flags are ORed with 2, so 5 becomes 7.
                  int queryFlags = FlagTests.HasFlagTwo(flags) ? flags : flags | 2;
                  reader = null;

                  try {
                     reader = source.ExecuteQuery(context, parameters, queryFlags);
                     if(reader != null && reader.GetItems() != null) {
                        columns = reader.GetItems();
                     }
                  } finally {
                     if(reader != null) {
                        reader.Close();
                     }

                  }
               } catch (System.Exception) {
               }
            } finally {
               // saved may be null, in which case null is stored under the key, and GetState reads
               // that as inactive.
               SaveState(context, saved);
            }

            ColumnDescriptor[] result = columns != null ? columns : new ColumnDescriptor[0];
            return result;
         } else {
            ColumnDescriptor[] empty = new ColumnDescriptor[0];
            return empty;
         }
      }

      /// <summary>
      /// Falls back to 10 rows when there is no context, store or state.
      /// </summary>
      public static int GetEmulatedRowCount(ISqlContext context) {
         int count;
         if(context != null && context.pJ() != null) {
            ExplainMode state = GetState(context);
            count = state != null ? state.rowCount : 10;
         } else {
            count = 10;
         }

         return count;
      }

      /// <summary>
      /// Answers a data source read with synthetic rows. Column sources are tried in the order
      /// preferInnerQuery selects, with the other as fallback when the first yields nothing; the
      /// row count comes from the state or the default of 10, and a positive count is reported as
      /// an Info trace message.
      /// </summary>
      public static DataReaderWrapper CreateCursor(ISqlContext context, IDataSource source, CommandParameters parameters, int flags) {
         bool useInnerQuery = false;
         if(context != null && context.pJ() != null) {
            ExplainMode state = GetState(context);
            useInnerQuery = state != null && state.preferInnerQuery;
         }

         ColumnDescriptor[] columns;
         if(useInnerQuery) {
            columns = RunInnerQuery(source, context, parameters, flags);
            if(columns == null || columns.Length == 0) {
               columns = BuildColumns(context);
            }
         } else {
            columns = BuildColumns(context);
            if(columns == null || columns.Length == 0) {
               columns = RunInnerQuery(source, context, parameters, flags);
            }
         }

         int rows = GetEmulatedRowCount(context);
         if(rows > 0) {
            ErrorSink sink = ExecutionModel.GetStatementState(context);
            sink.WriteTraceMessage(TraceMessage.CreatePlain("Emulated data source result with " + rows + " rows"), TraceSeverity.Info);
         }

         DataReaderWrapper cursor = new ResultCursor(columns, rows);
         return cursor;
      }

      /// <summary>
      /// An explicit FORMAT option wins and unknown values fall to Text; without one the FileName
      /// extension decides, and a null statement gives Text.
      /// </summary>
      private static ExplainMode.ExplainFormat ParseFormat(ExplainStatement3 statement) {
         ExplainMode.ExplainFormat result;
         if(statement == null) {
            result = ExplainMode.ExplainFormat.Text;
         } else {
            string option = statement.GetOption("FORMAT");
            if(option != null) {
               if(IdentifierUtils.C("json", option)) {
                  result = ExplainMode.ExplainFormat.Json;
               } else if(IdentifierUtils.C("xml", option)) {
                  result = ExplainMode.ExplainFormat.Xml;
               } else if(IdentifierUtils.C("html", option)) {
                  result = ExplainMode.ExplainFormat.Html;
               } else {
                  result = ExplainMode.ExplainFormat.Text;
               }
            } else {
               string fileName = statement.GetOption("FileName");
               result = FormatFromFileName(fileName);
            }
         }

         return result;
      }

      /// <summary>
      /// Uses the text after the last dot, so plan.v2.json gives Json and a name without a dot
      /// gives Text; html and htm give Html, and txt or any other extension gives Text.
      /// </summary>
      private static ExplainMode.ExplainFormat FormatFromFileName(string fileName) {
         ExplainMode.ExplainFormat result;
         if(IdentifierUtils.j(fileName)) {
            result = ExplainMode.ExplainFormat.Text;
         } else {
            int dot = fileName.LastIndexOf('.');
            if(dot < 0) {
               result = ExplainMode.ExplainFormat.Text;
            } else {
               string extension = StringSlice.h(fileName, dot + 1);
               if(IdentifierUtils.C(extension, "json")) {
                  result = ExplainMode.ExplainFormat.Json;
               } else if(IdentifierUtils.C(extension, "xml")) {
                  result = ExplainMode.ExplainFormat.Xml;
               } else if(!IdentifierUtils.C(extension, "html") && !IdentifierUtils.C(extension, "htm")) {
                  if(IdentifierUtils.C(extension, "txt")) {
                     result = ExplainMode.ExplainFormat.Text;
                  } else {
                     result = ExplainMode.ExplainFormat.Text;
                  }
               } else {
                  result = ExplainMode.ExplainFormat.Html;
               }
            }
         }

         return result;
      }

      /// <summary>
      /// An absent FileName becomes an empty string, which is what CreateExporter then hands to the
      /// trace writers.
      /// </summary>
      private static string GetFileName(ExplainStatement3 statement) {
         string result;
         if(statement == null) {
            result = "";
         } else {
            string fileName = statement.GetOption("FileName");
            result = fileName != null ? fileName : "";
         }

         return result;
      }

      /// <summary>
      /// A value int.Parse rejects and a value of zero or less both raise an error naming the
      /// value: 25 gives 25, while 0 and abc fail. When IdentifierUtils.j accepts the value, the
      /// default of 10 applies.
      /// </summary>
      private static int ParseRowCount(ExplainStatement3 statement) {
         string value;
         int count;
         if(statement == null) {
            count = 10;
         } else {
            value = statement.GetOption("EmulatedRowCount");
            if(!IdentifierUtils.j(value)) {
               try {
                  count = int.Parse(value);
               } catch (System.Exception) {
                  throw ExceptionFactory.r(new EvdeFen.Sql.ErrorRecord("Invalid EmulatedRowCount value \'" + value + "\': expected a positive integer."));
               }

               if(count <= 0) {
                  throw ExceptionFactory.r(new EvdeFen.Sql.ErrorRecord("Invalid EmulatedRowCount value \'" + value + "\': must be a positive integer."));
               }
            } else {
               count = 10;
            }
         }

         return count;
      }

      /// <summary>
      /// Chooses the trace writer by format, with Xml and any unlisted value going to
      /// QueryTraceLogger; each writer gets -1, fileName and true, and SetSuspended receives the
      /// verbose flag.
      /// </summary>
      public ErrorSink CreateExporter() {
         TraceWriterBase writer;
         switch(this.format) {
         case ExplainMode.ExplainFormat.Json:
            writer = new QueryTraceWriter(-1, this.fileName, true);
            break;
         case ExplainMode.ExplainFormat.Text:
            writer = new ExplainTracer(-1, this.fileName, true);
            break;
         case ExplainMode.ExplainFormat.Html:
            writer = new CachedExplainPlan(-1, this.fileName, true);
            break;
         case ExplainMode.ExplainFormat.Xml:
         default:
            writer = new QueryTraceLogger(-1, this.fileName, true);
            break;
         }

         writer.SetSuspended(this.verbose);
         ErrorSink sink = writer;
         return sink;
      }

      /// <summary>
      /// One-row, one-column cursor named EXPLAIN that returns the plan text. GetValue reaches
      /// CreateValue at position 0 and column 0, since 0 + 0 is a multiple of 3, so the single cell
      /// yields the text once the cursor is on its row.
      /// </summary>
      private sealed class ExplainPlanCursor : ResultCursor {
         private string planText;

         public ExplainPlanCursor(string planText) : base(CreateColumns(planText), 1) {
            this.planText = planText;
         }

         /// <summary>
         /// Runs before planText is assigned, so it works only from its argument; the declared
         /// length is the text length, raised to 1 for null or empty text.
         /// </summary>
         private static ColumnDescriptor[] CreateColumns(string planText) {
            int length = planText == null ? 1 : planText.Length;
            if(length <= 0) {
               length = 1;
            }

            ColumnDescriptor[] columns = new ColumnDescriptor[]{ErrorInfo.FromErrorData(0, "EXPLAIN", "EXPLAIN", "EXPLAIN", "EXPLAIN", new ColumnDescriptor("EXPLAIN", 16, length))};
            return columns;
         }

         /// <summary>
         /// Ignores the type code and indexes and returns planText, which the constructor has set
         /// before any read can happen.
         /// </summary>
         protected override object CreateValue(int dataType, string name, int row, int column) {
            object value = this.planText;
            return value;
         }
      }
   }
}
