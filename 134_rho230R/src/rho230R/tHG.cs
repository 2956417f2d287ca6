namespace rho230R
{
	/// <summary>
	/// Генератор sql-запросов, производный от <see cref="tHH"/>.
	/// </summary>
	internal class tHG : tHH
	{

		/// <summary>
		/// Создает генератор.
		/// </summary>
		public tHG(tHM conf)
			: base(conf)
		{
		}
	}
}
