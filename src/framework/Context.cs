namespace dorsalin.framework {
	/// <summary>
	/// Keys are plain objects, so the caller and the provider must agree on them.
	/// </summary>
	public interface Context {
		/** Obtain a context value (by key). */
		object get(object key);
	}
}
