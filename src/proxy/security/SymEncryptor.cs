namespace dorsalin.proxy.security {
	public interface SymEncryptor {
		// Generates a random symmetric key
		byte[] genKey();
		/// <summary>
		/// Key length is marked as 16 bytes.
		/// </summary>
		byte[] encrypt(byte[] data, byte[/*16*/] key);
		
		byte[] decrypt(byte[] data, byte[/*16*/] key);
	}
}
