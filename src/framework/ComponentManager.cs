namespace dorsalin.framework {
	public interface ComponentManager {

		/**
		 * Retrieve a component instance based on role .<p>
		 *
		 * @param role role for specific component
		 * @return Selector instance for "role" specified
		 */
		object lookupByRole( string role );

		/// <summary>
		/// Looks up by name instead of by role; both return object, so callers cast.
		/// </summary>
		object lookupByName( string name );
	}
}
