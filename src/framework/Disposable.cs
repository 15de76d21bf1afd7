namespace dorsalin.framework {
	/**
	 * Components that implement the <code>Disposable</code>
	 * interface have the opportunity to dispose their resources
	 * before they are garbage collected.
	 */
	public interface Disposable {

		/**
		 * Dispose of all resources associated with component.
		 * This is called after the component is stopped (if
		 * it is <code>Startable</code>).
		*/
		void dispose();
	}
}
