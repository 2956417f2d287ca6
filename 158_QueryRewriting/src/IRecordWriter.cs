/*
 * Event contract for connection pools. Every member takes the ConnectionPool first; pool-wide
 * events add only a message or nothing, and per-connection events add the
 * DefaultConnectionContext, mostly followed by a message.
 */
namespace QueryRewriting {
	internal interface IRecordWriter
	{
		void OnPoolCreated(ConnectionPool pool);

		void OnPoolMessage(ConnectionPool pool, string message);

		void OnConnectionOpened(ConnectionPool pool, DefaultConnectionContext connection, string message);

		/// <summary>
		/// Wait events carry a long: a timeout when starting and an elapsed value when ending.
		/// </summary>
		void OnWaitStarted(ConnectionPool pool, long timeout, string message);

		void OnWaitEnded(ConnectionPool pool, long elapsed, string message);

		void OnConnectionCreated(ConnectionPool pool, DefaultConnectionContext connection);

		void OnConnectionClosed(ConnectionPool pool, DefaultConnectionContext connection, string message);

		void OnPoolError(ConnectionPool pool, string message);

		void OnConnectionReturned(ConnectionPool pool, DefaultConnectionContext connection, string message);

		void OnPoolWarning(ConnectionPool pool, string message);

		void OnConnectionTaken(ConnectionPool pool, DefaultConnectionContext connection, string message);

		void OnConnectionReused(ConnectionPool pool, DefaultConnectionContext connection, string message);

		void OnConnectionExpired(ConnectionPool pool, DefaultConnectionContext connection, string message);

		void OnConnectionValidated(ConnectionPool pool, DefaultConnectionContext connection, string message);

		void OnConnectionFailed(ConnectionPool pool, DefaultConnectionContext connection, string message);

		/// <summary>
		/// Clear, shutdown, initialize and create events take the pool alone.
		/// </summary>
		void OnPoolCleared(ConnectionPool pool);

		void OnConnectionDestroyed(ConnectionPool pool, DefaultConnectionContext connection);

		/// <summary>
		/// The only member that carries an int size.
		/// </summary>
		void OnPoolResized(ConnectionPool pool, int size, string message);

		void OnPoolShutdown(ConnectionPool pool);

		void OnPoolTimeout(ConnectionPool pool, string message);

		void OnPoolInitialized(ConnectionPool pool);

		void OnPoolTrace(ConnectionPool pool, string message);

		void OnPoolState(ConnectionPool pool, string message);

		void OnPoolDebug(ConnectionPool pool, string message);
	}
}
