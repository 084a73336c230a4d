/*
 * Four share dialog modes: automatic, native, web and feed.
 */
namespace Facebook.Unity {
	public enum ShareDialogMode { AUTOMATIC, NATIVE, WEB, FEED };
}
