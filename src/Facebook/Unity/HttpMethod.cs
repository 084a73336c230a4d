/*
 * Two enums: OGActionType with SEND, ASKFOR and TURN, and the HTTP verbs GET, POST and DELETE.
 */
namespace Facebook.Unity {
	public enum OGActionType { SEND, ASKFOR, TURN };

	public enum HttpMethod { GET, POST, DELETE };
}
