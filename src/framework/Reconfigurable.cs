namespace dorsalin.framework {
	/**
	 * This interface describes a component that is managed by the framework
	 * and that is reconfigurable.
	 */
	public interface Reconfigurable {
		// The component reconfigure itself.
		void reconfigure(Configuration configuration);
	}
}
