namespace dorsalin.framework {
	/**
	 * Components that implement the <code>Stopable</code>
	 * interface have the opportunity to stop resources
	 * before being available to the rest of the application.
	 */
	public interface Stopable {
		/// <summary>
		/// Called before Disposable.dispose when a component implements both.
		/// </summary>
		void stop();
	}
}
