namespace QueryEngine {
	/// <summary>
	/// Single method that tries to activate a connection.
	/// </summary>
	internal interface IPooledConnection {
		void TryActivate();
	}

}
