namespace dorsalin.util {
	// this is exactly like Java Runnable
	public interface Runnable {
		/// <summary>
		/// Same role as Java Runnable: one run() with no arguments.
		/// </summary>
		void run();
	}
}
