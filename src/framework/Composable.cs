namespace dorsalin.framework {
	/**
	 * Components that implement the <code>Composable</code>
	 * interface get out of the "LookUp" business completely.<br>
	 * Implementing the <code>Composable</code> interface means
	 * the component is a consumer of other components from
	 * the ComponentManager.
	 */
	public interface Composable {

		/**
		 * Pass the <code>ComponentManager</code> to the <code>Composable</code>.
		 * The <code>Composable</code> implementation should use the specified manager to acquire the
		 * components it needs.
		 * @param componentManager the specified <code>ComponentManager</code>
		 */
		void compose(ComponentManager componentManager);
	}
}
