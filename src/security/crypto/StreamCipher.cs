namespace dorsalin.security.crypto {
	/// <summary>
	/// Call init before processing. reset returns to that state, so the same key stream repeats.
	/// processBytes writes len bytes at outOff, so output needs that much room.
	/// </summary>
	public interface StreamCipher {
		/**
		* Init the cipher.
		*
		* @param forEncryption if true the cipher is initialised for
		*  encryption, if false for decryption.
		* @param key the key required by the cipher.
		*/
		void init(bool forEncryption, byte[/* ? */] key);
		
		/**
		* return the algorithm name.
		*
		* @return the algorithm name as a String.
		*/
		string getAlgorithmName();
		
		// process input, byte-by-byte.
		byte returnByte(byte input);
		
		/**
		* process a block of bytes from in putting the result into out.
		*
		* @param input the input byte array.
		* @param inOff the offset into the in array where the data to be processed starts
		* @param len the number of bytes to be processed.
		* @param output the output byte array.
		* @param outOff the offset into the output byte array the processed data stars at.
		*/
		void processBytes(byte[] input,
						  int inOff,
						  int len,
						  byte[] output,
						  int outOff);
		
		/**
		* reset the cipher to the same state as it was after the last init (if there was one).
		*/
		void reset();
	}
}
