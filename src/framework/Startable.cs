namespace dorsalin.framework {
	/**
	 * Components that implement the <code>Startable</code>
	 * interface have the opportunity to start resources
	 * before being available to the rest of the application.
	 */
	public interface Startable {

		/**
		 * Start component after it has been configured. Service become available.
		 * This method initiates the start of resources necessary to run the service after
		 * it has been configured.
		 */
		void start();
	}
}
