namespace dorsalin.httpd {
	using System.Collections;
	using dorsalin.net;

	/**
	 * Support for a URI handler for response requests.
	 */
	public interface HttpdURIHandler {
		/**
		 * @param uri is the localpath part of the URI without
		 *        leading '/' & any query parameters.
		 * @param request Is a string representing the HTTP request.
		 * @param user Is a flag for the logged-in user or null.
		 * @param param is the '?' query string if one exists or null.
		 * @param output Is the way to send data back to the client
		 *        from the registered URI handler.
		 */
		void processRequest(string uri, string request, string user, Hashtable param, Connection output);
	}
}
