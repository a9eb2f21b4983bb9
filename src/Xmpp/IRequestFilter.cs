/*
 * Declares a single test deciding whether a named file is accepted.
 */
namespace Xmpp {
	internal interface IRequestFilter {
		bool Accept(FileHandle file, string name);
	}
}
