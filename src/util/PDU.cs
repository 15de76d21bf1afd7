namespace dorsalin.util {
	/// <summary>
	/// getContext returns null when unsupported; setContext returns the PDU for chaining.
	/// </summary>
	public interface PDU {
		// null when not supported
		object getContext();

		PDU setContext(object context);

		// read the given buffer in a protocol dependent way (delegation)
		PDU read(Buffer buf);

		// write data using the PDU in a protocol dependent way (delegation)
		PDU write(Buffer buf);
	}
}
