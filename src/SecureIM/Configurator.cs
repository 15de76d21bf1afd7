/*
 * Single-method interface whose configure call takes one flag named install.
 */
namespace SecureIM {
	public interface Configurator {
		void configure(bool install);
	}
}
