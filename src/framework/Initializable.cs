namespace dorsalin.framework {
	/**
	 * Components that implement the <code>Initializable</code>
	 * interface have the opportunity to initialize resources
	 * before being available to the rest of the container.
	 * This is called before the component becomes available
	 * to the outside world (if it is <code>Startable</code>).
	 */
	public interface Initializable {

		/**
		 * Initialize method called after component is fully
		 * constructed.
		 * This method initialize the connections necessary
		 */
		void initialize();
	}
}
