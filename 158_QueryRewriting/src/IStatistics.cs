/*
 * Maps a double feature vector to one predicted double.
 */
namespace QueryRewriting {
	internal interface IStatistics
	{
		double Predict(double[] features);
	}
}
