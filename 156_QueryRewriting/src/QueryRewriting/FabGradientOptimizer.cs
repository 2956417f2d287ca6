/*
 * Proposes successive parameter vectors for minimizing an objective. GradientOptimizer first hands
 * out the caller's preset points one column at a time, and once enough (point, value) pairs are
 * recorded it moves the point by momentum gradient descent. The gradient comes from central
 * differences on SampleModel. SampleModel answers each Predict by fitting a locally weighted
 * linear model through its stored samples and solving the normal equations by Gauss-Jordan
 * elimination. SamplePoint keeps a private copy of each recorded point. SetSamples must run before
 * NextPoint, because NextPoint loads the next preset column while the model is still short of
 * samples.
 */
using System;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace QueryRewriting {
	internal sealed class GradientOptimizer {
		private SampleModel model;
		/// <summary>
		/// Laid out as samples[coordinate][candidate]: each row is one coordinate and each column
		/// is one preset point, which LoadSample reads down a column.
		/// </summary>
		private double[][] samples;
		
		private    double[] point;
		private    double[] velocity;
		private    double[] gradient;
		
		private readonly int parameterCount;
		
		/// <summary>
		/// Column of samples currently loaded into point; it advances by one on each NextPoint call
		/// that is still collecting samples.
		/// </summary>
		private int sampleIndex;
		
        /// <summary>
        /// Descent constants: velocity = Momentum*velocity - LearningRate*gradient, each new
        /// gradient is blended 10% old and 90% new, and Step is the finite-difference offset.
        /// </summary>
        private static double LearningRate = 0.5;
        private static double Momentum = 0.8;
        private static double GradientWeight = 0.1;
        private static double Step = 0.1;
		
		public GradientOptimizer(int count, int parameterCount) {
			point = new double[count];
			this.parameterCount = parameterCount;
			model = new SampleModel(parameterCount);
		}
		
		/// <summary>
		/// Returns factor*values - otherFactor*otherValues element by element in a new array sized
		/// by values, so otherValues must be at least as long; NextPoint passes otherFactor -1 to
		/// get an addition.
		/// </summary>
		public static double[] Combine(double factor, double[] values,
							  double otherFactor, double[] otherValues) {
			double[] result = new double[values.Length];

			for (int index = 0; index < values.Length; index++) {
				result[index] = factor * values[index] - otherFactor * otherValues[index];
			}
			
			return result;
		}
		
		/// <summary>
		/// Central-difference slope per coordinate, smoothed with the previous estimate. With step
		/// 0.1 and predictions 3.2 at x+0.1 and 3.0 at x-0.1, the raw slope is 0.2/0.2 = 1; with
		/// weight 0.1 and a previous value of 0, the stored value is 0.9.
		/// </summary>
		private static double[] EstimateGradient(IGradientModel gradientModel, double[] values,
							  double step, double[] previous, double weight) {
			
			int count = values.Length;
			
			double[] result = new double[count];
			
			for (int index = 0; index < count; index++) {
				// Fresh copies for each coordinate, so every probe perturbs only index.
				double[] upper = (double[])values.Clone();
				double[] lower = (double[])values.Clone();
				
				upper[index] += step;
				lower[index] -= step;

                double upperValue = gradientModel.Predict(upper);
                double lowerValue = gradientModel.Predict(lower);

                result[index] = (upperValue - lowerValue) / (2 * step);
				result[index] = weight * previous[index] + (1 - weight) * result[index];
			}
			
			return result;
		}
		
		/// <summary>
		/// Writes the given candidate column into point, one coordinate per samples row, so point
		/// needs at least samples.Length entries.
		/// </summary>
		private void LoadSample(int column) {
			for (int index = 0; index < samples.Length; index++) {
				point[index] = samples[index][column];
			}
		}

        /// <summary>
        /// Deep-copies the table so later edits to the caller's arrays cannot reach it, throws for
        /// any row shorter than parameterCount, and rewinds to the first column.
        /// </summary>
        public void SetSamples(double[][] values) {
            samples = new double[values.Length][];

            for (int index = 0; index < samples.Length; index++) {
				int length = values[index].Length;
				
				if (length < parameterCount)
					throw ExceptionConverter.WrapRecord(new ErrorRecord("Incorrect optimization parameters."));
				
				samples[index] = new double[length];
				
				for (int column = 0; column < length; column++) {
					samples[index][column] = values[index][column];
				}
			}
			
			sampleIndex = 0;
			
			LoadSample(sampleIndex);
		}
		
		/// <summary>
		/// Records value as the objective at the current point and returns the next point to
		/// evaluate. Until the model holds parameterCount samples, it returns the next preset
		/// column. After that it takes one momentum step: with zero velocity and gradient g,
		/// velocity becomes -0.5g and the point moves to point + velocity.
		/// </summary>
		public double[] NextPoint(double value, double[] current) {
			
			// A caller-supplied point of the right length replaces the stored one by reference, so
			// a later LoadSample writes into the caller's array.
			if (current != null && current.Length == point.Length)
				this.point = current;

			if (model.AddSample(this.point, value) < parameterCount) {
				LoadSample(sampleIndex = sampleIndex + 1);
				return this.point;
			}

			// Sized lazily to the point, so velocity and the previous gradient are zero on the
			// first descent step.
			if (velocity == null) {
				velocity = new double[this.point.Length];
			}
			
			if (this.gradient == null) {
				this.gradient = new double[this.point.Length];
			}

			this.gradient = EstimateGradient(model, this.point,
				Step, this.gradient, GradientWeight);
			
			velocity = Combine(Momentum, velocity,
				LearningRate, this.gradient);
			
			// Computes 1*point - (-1)*velocity, that is point + velocity; velocity already carries
			// the minus sign on the gradient.
			this.point = Combine(1, this.point,
				-1, velocity);
			
			return this.point;
		}
	}
	
	/// <summary>
	/// requiredCount is both the minimum number of stored samples before Predict works and the
	/// number of list entries each fit reads.
	/// </summary>
	internal sealed class SampleModel : IGradientModel {
		private ResultList<SamplePoint> samples;
		
		private int requiredCount;
		
		/// <summary>
		/// Added to the normal-equation diagonal and to every squared distance in Weight, keeping
		/// both away from zero.
		/// </summary>
		private static double Regularization = 0.00000001;

        public SampleModel(int requiredCount) {
            samples = new ResultList<SamplePoint>();
            this.requiredCount = requiredCount;
        }

        private static double SquaredDistance(SamplePoint sample, double[] values) {
			double sigma = 0;
			
			for (int index = 0; index < sample.Point.Length; index++) {
				double diff = sample.Point[index] - values[index];
				sigma += diff * diff;
			}
			
			return sigma;
		}
		
		/// <summary>
		/// Builds the weighted normal equations (sum of w*r*r^T + Regularization*I) c = sum of
		/// w*r*t over rows of length dimension+1, whose last entry is the constant 1. It then
		/// solves for dimension slopes plus a trailing intercept.
		/// </summary>
		private static double[] SolveWeighted(double[][] rows, double[] targets,
								int dimension, double[] weights) {

            double[][] matrix = new double[dimension + 1][];

            for (int index = 0; index < matrix.Length; index++) {
                matrix[index] = new double[dimension + 1];
            }

            double[] vector = new double[dimension + 1];

            for (int index = 0; index < rows.Length; index++) {
				double[] row = rows[index];

                double weight = weights[index];

                for (int i = 0; i < dimension + 1; i++) {

                    for (int j = 0; j < dimension + 1; j++) {
						
						matrix[i][j] += weight * row[i]
							* row[j];
					}
				}
				
				for (int i = 0; i < dimension + 1; i++) {
					vector[i] += weight * row[i] * targets[index];
				}
			}
			
			for (int index = 0; index < dimension + 1; index++) {
				matrix[index][index] = matrix[index][index] + Regularization;
			}
			
			double[] solution = Solve(matrix, vector, dimension + 1);

            return solution;
		}
		
		/// <summary>
		/// Gauss-Jordan elimination with partial pivoting on an augmented copy whose column size
		/// holds the right-hand side; throws when the best available pivot is below 1e-12 in
		/// magnitude.
		/// </summary>
		private static double[] Solve(double[][] matrix, double[] vector,
								int size) {
			double[][] augmented = new double[size][];
			
			for (int i = 0; i < size; i++) {
				augmented[i] = new double[size + 1];
			}
			
			for (int i = 0; i < size; i++) {
				ArrayCopier.Y(matrix[i], 0, augmented[i], 0, size);
				augmented[i][size] = vector[i];
			}
			
			for (int i = 0; i < size; i++) {
				
				int pivot = i;
				int index = i + 1;
				
				// Picks the row at or below i with the largest magnitude in column i, which limits
				// rounding growth.
				for (; index < size; index++) {
					if (Math.Abs(augmented[index][i]) > Math.Abs(augmented[pivot][i]))
						pivot = index;
				}
				
				double[] tmp = augmented[i];
				
				augmented[i] = augmented[pivot];
				augmented[pivot] = tmp;
				
				double divisor = augmented[i][i];
				
				if (Math.Abs(divisor) < 1e-12)
					throw ExceptionConverter.WrapRecord(new ErrorRecord("Singular optimization matrix."));
				
				// Starting at column i is enough, because earlier passes have already zeroed every
				// entry left of i in this row.
				for (int j = i; j < size + 1; j++) {
					augmented[i][j] /= divisor;
				}
				
				// Clears column i from every other row, above and below, so the left block ends as
				// the identity and the last column holds the solution.
				for (index = 0; index < size; index++) {
					if (index == i)
						continue;
					
					double r = augmented[index][i];
					
					for (int j = i; j < size + 1; j++) {
						augmented[index][j] -= r * augmented[i][j];
					}
				}
			}
			
			double[] result = new double[size];
			
			for (int index = 0; index < size; index++) {
				result[index] = augmented[index][size];
			}
			
			return result;
		}
		
		/// <summary>
		/// Stores a copy of the point with its target. requiredCount is raised to samples.ra() when
		/// that exceeds it but is at most 4, so this path never lifts requiredCount past 4 and
		/// never changes a starting value of 4 or more.
		/// </summary>
		public int AddSample(double[] values, double target) {
			samples.Add(new SamplePoint(values, target));
			
			if (samples.ra() > requiredCount && samples.ra() <= 4)
				requiredCount = samples.ra();
			
			return samples.ra();
		}
		
		/// <summary>
		/// Inverse squared distance: squared distance 1 gives about 1, 0.01 gives about 100, and an
		/// exact match gives 1e8 instead of a division by zero.
		/// </summary>
		private static double Weight(double distance) {
			return (double)1 / (distance + Regularization);
		}
		
		/// <summary>
		/// Calls R on the list with a comparer by squared distance to values, reads the first
		/// requiredCount entries, weights each with Weight and fits a linear model evaluated at
		/// values. nearest starts as the same list object as samples, so the R call acts on the
		/// stored list.
		/// </summary>
		public double Predict(double[] values) {

            if (samples.ra() < requiredCount) {
                throw ExceptionConverter.WrapRecord(new ErrorRecord("Insufficient optimization data."));
            }

            ResultList<SamplePoint> nearest = samples;

            nearest.R(new DistanceComparer(values));
			
			// Replaces the stored list with the first 100 entries of N(), dropping the rest for
			// good.
			if (nearest.ra() > 100) {
				samples = new ResultList<SamplePoint>(
						nearest.N().GetRange(0, 100));
				
				nearest = samples;
			}
			
			if (nearest.ra() > requiredCount) {
                nearest = new ResultList<SamplePoint>(nearest.N().GetRange(0, requiredCount));
            }

            int dimension = values.Length;
            
            // Each row carries the sample coordinates plus a trailing 1 for the intercept;
            // requiredCount rows are read, so nearest must hold at least that many.
            double[][] rows = new double[requiredCount][];

            for (int row = 0; row < requiredCount; row++) {
				rows[row] = new double[dimension + 1];
			}
			
			double[] targets = new double[requiredCount];
			double[] weights = new double[requiredCount];

            for (int row = 0; row < requiredCount; row++) {
				
				SamplePoint sample = nearest.LB(row);
				
				double distance = 0;

                for (int i = 0; i < dimension; i++) {
					double diff = sample.Point[i] - values[i];
					distance += diff * diff;
					rows[row][i] = sample.Point[i];
				}
				
				weights[row] = Weight(distance);
				
				rows[row][dimension] = 1;
				
				targets[row] = sample.Target;
			}
			
			
			double[] coefficients = SolveWeighted(rows, targets,
					dimension, weights);
			
			double prediction = 0;

            // The prediction is slopes·values plus the intercept held in the last coefficient.
            for (int i = 0; i < dimension; i++) {
				prediction += coefficients[i] * values[i];
			}
			
			prediction += coefficients[dimension];
			
			return prediction;
		}
		
		/// <summary>
		/// Orders samples by squared distance to origin, nearer first; equal distances compare as
		/// 0.
		/// </summary>
		private sealed class DistanceComparer : IComparer<SamplePoint> {
			private readonly double[] origin;
			
			public DistanceComparer(double[] origin) {
				this.origin = origin;
			}
			
			public int Compare(SamplePoint first, SamplePoint second) {
				double firstDistance = SquaredDistance(first, origin);
				double secondDistance = SquaredDistance(second, origin);
				
				int result = (firstDistance < secondDistance) ? -1 : (firstDistance > secondDistance) ? 1 : 0;
				
				return result;
			}
		}
	}
	
	/// <summary>
	/// The point is cloned, so later in-place writes to the caller's array, such as LoadSample
	/// filling a reused point, leave recorded samples unchanged.
	/// </summary>
	internal sealed class SamplePoint {
		public    readonly double[] Point;
		public 	  readonly double Target;
		
		public SamplePoint(double[] values, double target) {
			Point    = (double[])values.Clone();
			this.Target = target;
		}
	}
}
