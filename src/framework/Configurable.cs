namespace dorsalin.framework {
	/**
	 * This interface describes a component that is managed by the framework
	 * and that is configurable.
	 */
	public interface Configurable {
		// The component must be initialized before use, and may not be
		// re-initialized with a different configuration.
		void configure(Configuration configuration);
	}
}
