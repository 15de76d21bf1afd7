/*
 * Interface that accepts Listener objects passed to it through add.
 */
namespace dorsalin.net {
	public interface ListenerController {
		void add(Listener listener);
	}
}
