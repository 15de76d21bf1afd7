namespace dorsalin.log {
	using System;

	/// <summary>
	/// Priorities rank FATAL above ERROR, WARN, INFO and DEBUG.
	/// </summary>
	public interface Logger {
		// debug/info logging only takes one argument to avoid overhead of
		// creating an object called Object[]. This method is not very useful
		// for logging tuple-based data, but how often will you need to do that
		// anyway?
		//
		// Even in this case, it might be ok to just take the overhead (as it
		// is insignificant) and not use them anyway.

		// if you do not have an exception to report, then send null
		void debug(object msg);

		void debug(object msg, Exception ex);

		/// <summary>
		/// The params overloads allocate an array on each call; check isDebugEnabled first on hot
		/// paths.
		/// </summary>
		void debug(string format, params object[] args);

		// @deprecated: for backwards compability
		void debug(string format, object o1, object o2);

		void info(object msg);

		void info(object msg, Exception ex);

		void warn(object msg);

		void warn(object msg, Exception ex);

		// @deprecated: for backwards compability
		void warn(string format, object o1, object o2, Exception ex);

		void error(object msg);

		void error(object msg, Exception ex);

		void fatal(object msg);

		void fatal(object msg, Exception ex);

		// A lower priority entails fewer log actions
		// FATAL > ERROR > WARN > INFO > DEBUG

		void log(Priority p, object msg);

		void log(Priority p, string format, params object[] args);

		void log(Priority p, object msg, Exception ex);

		// @deprecated: for backwards compability
		void log(Priority p, string format, object o1, object o2, Exception ex);

		Priority getPriority();

		/// <summary>
		/// Changes the threshold for every later call on this logger.
		/// </summary>
		void setPriority(Priority p);

		// return true if the priority is enabled
		// this is useful if you can save a little bit of time by avoid doing something
		// that only benefits a loglevel lower than what's being used
		bool isDebugEnabled();

		// true, if log is on INFO, DEBUG
		bool isInfoEnabled();
	}
}
