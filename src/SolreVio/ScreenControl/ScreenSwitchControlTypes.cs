/*
 * Declares the option sets for navigation actions, screen links, screen state, previous-screen
 * lookup and selection.
 */
namespace SolreVio.ScreenControl
{
	public enum NavigationType { openTarget, close, next, previous, toggleTarget }
	public enum ScreenLinkType {linkedToAny, linkedToAll, linkedToAllAutoOpen}
	public enum ScreenState {closed, closing, open, opening}
	public enum PreviousNavigationType{regular, global, targetLayer}
	public enum SelectionType {disabled, single, lockedSingle, multi}
}
