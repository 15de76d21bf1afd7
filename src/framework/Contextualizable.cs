namespace dorsalin.framework {
	/**
	 * Components that implement the <code>Contextualizable</code>
	 * interface get a <code>Context</code>. The context contains
	 * information that is required by the component to run.<br>
	 * If the component is managed then the component will be
	 * <code>contextualized</code> before other lifecycle methods
	 * are called.
	 */
	public interface Contextualizable {

		/**
		 * Pass the <code>Context</code> to the component. The component should
		 * extract from the supplied context all information that it will need to operate.
		 *
		 * @param context the context
		 */
		void contextualize(Context context);
	}
}
