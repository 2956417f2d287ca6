/*
 * Holds eight separate StatisticCounter instances, each created along with the Statistics object.
 * The class declares nothing besides these private fields, so they can be reached only from inside
 * it.
 */
namespace App.Buffering
{
	using System.Net.Sockets;

	/// <summary>
	/// Holds the statistic counters of the remoting service.
	/// </summary>
	internal class Statistics
	{
		private StatisticCounter firstCounter = new StatisticCounter();
		private StatisticCounter secondCounter = new StatisticCounter();
		private StatisticCounter thirdCounter = new StatisticCounter();
		private StatisticCounter fourthCounter = new StatisticCounter();
		private StatisticCounter fifthCounter = new StatisticCounter();
		private StatisticCounter sixthCounter = new StatisticCounter();
		private StatisticCounter seventhCounter = new StatisticCounter();
		private StatisticCounter eighthCounter = new StatisticCounter();
	}
}
