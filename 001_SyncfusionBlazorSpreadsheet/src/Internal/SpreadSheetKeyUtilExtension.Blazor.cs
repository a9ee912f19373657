/*
 * Turns a Blazor KeyboardEventArgs into a short action name that the spreadsheet's keyboard
 * handling can switch on. Small predicate extensions compare the DOM key value (or, for Space, the
 * physical key code) with fixed strings and test the Ctrl, Shift, Alt and Meta flags. The combined
 * predicates are built from the single-key ones. GetKeyCombination finds the base key first, in a
 * fixed order, then lets more specific modifier checks overwrite the plain name, with EnterHandler
 * and ArrowKeyHandler doing this for Enter and the arrows. The methods read only the event and
 * keep no state, so they can be called in any order.
 */
using Microsoft.AspNetCore.Components.Web;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// Provides extended functionality for processing keyboard input in the Spreadsheet control.
    /// </summary>
    internal static class SpreadSheetKeyUtilExtension
    {
        /// <summary>
        /// Determines whether the specified <see cref="KeyboardEventArgs"/> indicates that the Enter key was pressed.
        /// </summary>
        /// <param name="e">An instance of <see cref="KeyboardEventArgs"/> containing information about the keyboard event.</param>
        /// <returns><see langword="true"/> if the Enter key was pressed; otherwise, <see langword="false"/>.</returns>
        internal static bool IsEnter(this KeyboardEventArgs e)
        {
            // Compares the DOM key value using ordinal, case-sensitive string equality; the
            // numeric keypad Enter also reports "Enter" as its key value, so both keys match.
            return e.Key == "Enter";
        }

        /// <summary>
        /// Determines whether the specified <see cref="KeyboardEventArgs"/> represents the Shift + Enter key combination.
        /// </summary>
        /// <param name="e">An instance of <see cref="KeyboardEventArgs"/> containing information about the keyboard event.</param>
        /// <returns><see langword="true" /> if the Enter key is pressed and the Shift key is held down; otherwise, <see langword="false" />.</returns>
        internal static bool IsShiftEnter(this KeyboardEventArgs e)
        {
            // Other modifiers are not excluded, so Ctrl+Shift+Enter also returns true here;
            // EnterHandler relies on testing this before the Ctrl variant.
            return e.IsEnter() && e.ShiftKey;
        }

        /// <summary>
        /// Determines whether the specified <see cref="KeyboardEventArgs"/> indicates a Ctrl+Enter key combination.
        /// </summary>
        /// <param name="e">An instance of <see cref="KeyboardEventArgs"/> containing information about the keyboard event.</param>
        /// <returns><see langword="true" /> if the Enter key is pressed and the Ctrl key is held down; otherwise, <see langword="false" />.</returns>
        internal static bool IsCtrlEnter(this KeyboardEventArgs e)
        {
            // Also true when Shift is held as well; callers that need to tell the two apart must
            // test IsShiftEnter first.
            return e.IsEnter() && e.CtrlKey;
        }

        /// <summary>
        /// Determines whether the specified <see cref="KeyboardEventArgs"/> indicates that the Tab key was pressed.
        /// </summary>
        /// <param name="e">An instance of <see cref="KeyboardEventArgs"/> containing information about the keyboard event.</param>
        /// <returns><see langword="true"/> if the Tab key was pressed; otherwise, <see langword="false"/>.</returns>
        internal static bool IsTab(this KeyboardEventArgs e)
        {
            // Shift+Tab still reports the key value "Tab", which is why IsShiftTab can build on
            // this check.
            return e.Key == "Tab";
        }

        /// <summary>
        /// Determines whether the specified <paramref name="e"/> event indicates that the Shift + Tab key combination was pressed.
        /// </summary>
        /// <param name="e">An instance of <see cref="KeyboardEventArgs"/> containing information about the keyboard event.</param>
        /// <returns><see langword="true"/> if the Tab key was pressed and the Shift key was held down; otherwise, <see langword="false"/>.</returns>
        internal static bool IsShiftTab(this KeyboardEventArgs e)
        {
            // True for any Tab press with Shift down, whatever other modifiers are also held.
            return e.IsTab() && e.ShiftKey;
        }

        /// <summary>
        /// Determines whether the specified <paramref name="e"/> event indicates that the Arrow Up key was pressed.
        /// </summary>
        /// <param name="e">An instance of <see cref="KeyboardEventArgs"/> containing information about the keyboard event.</param>
        /// <returns><see langword="true"/> if the Arrow Up key was pressed; otherwise, <see langword="false"/>.</returns>
        internal static bool IsUpArrow(this KeyboardEventArgs e)
        {
            // Each arrow predicate matches one exact DOM key name; the Shift, Ctrl and Alt
            // variants below are all built on these four.
            return e.Key == "ArrowUp";
        }

        /// <summary>
        /// Determines whether the specified <paramref name="e"/> event indicates that the Arrow Down key was pressed.
        /// </summary>
        /// <param name="e">An instance of <see cref="KeyboardEventArgs"/> containing information about the keyboard event.</param>
        /// <returns><see langword="true"/> if the Arrow Down key was pressed; otherwise, <see langword="false"/>.</returns>
        internal static bool IsDownArrow(this KeyboardEventArgs e)
        {
            // Auto-repeat keydown events carry the same key value, so every repeat while the key
            // is held matches too.
            return e.Key == "ArrowDown";
        }

        /// <summary>
        /// Determines whether the specified <paramref name="e"/> event indicates that the Arrow Left key was pressed.
        /// </summary>
        /// <param name="e">An instance of <see cref="KeyboardEventArgs"/> containing information about the keyboard event.</param>
        /// <returns><see langword="true"/> if the Arrow Left key was pressed; otherwise, <see langword="false"/>.</returns>
        internal static bool IsLeftArrow(this KeyboardEventArgs e)
        {
            return e.Key == "ArrowLeft";
        }

        /// <summary>
        /// Determines whether the specified <paramref name="e"/> event indicates that the Arrow Right key was pressed.
        /// </summary>
        /// <param name="e">An instance of <see cref="KeyboardEventArgs"/> containing information about the keyboard event.</param>
        /// <returns><see langword="true"/> if the Arrow Right key was pressed; otherwise, <see langword="false"/>.</returns>
        internal static bool IsRightArrow(this KeyboardEventArgs e)
        {
            return e.Key == "ArrowRight";
        }

        /// <summary>
        /// Determines whether the specified event corresponds to any of the arrow keys.
        /// </summary>
        /// <param name="e">An instance of <see cref="KeyboardEventArgs"/> containing information about the keyboard event.</param>
        /// <returns><see langword="true"/> if the event corresponds to an arrow key; otherwise, <see langword="false"/>.</returns>
        internal static bool IsArrowKey(this KeyboardEventArgs e)
        {
            // Short-circuits at the first match; GetKeyCombination uses this as the gate before
            // ArrowKeyHandler works out which arrow and which modifier.
            return e.IsUpArrow() || e.IsDownArrow() || e.IsLeftArrow() || e.IsRightArrow();
        }

        /// <summary>
        /// Determines whether the specified keyboard event indicates that the Shift key is held down while the Up arrow key is pressed.
        /// </summary>
        /// <param name="e">An instance of <see cref="KeyboardEventArgs"/> containing information about the keyboard event.</param>
        /// <returns><see langword="true" /> if the Shift key is held down and the Up arrow key is pressed; otherwise, <see langword="false" />.</returns>

        internal static bool IsShiftUp(this KeyboardEventArgs e)
        {
            // Like the other modifier checks, does not test Ctrl or Alt, so Ctrl+Shift+Up also
            // counts as Shift+Up.
            return e.IsUpArrow() && e.ShiftKey;
        }

        /// <summary>
        /// Determines whether the specified  event indicates that the Shift key is held down while the Down arrow key is pressed.
        /// </summary>
        /// <param name="e">An instance of <see cref="KeyboardEventArgs"/> containing information about the keyboard event.</param>
        /// <returns><see langword="true"/> if the "Shift" key is pressed and the "Down" arrow key is pressed; otherwise, <see langword="false"/>.</returns>
        internal static bool IsShiftDown(this KeyboardEventArgs e)
        {
            // Shift+Down is reported even when Alt or Ctrl is also held, which is why
            // ArrowKeyHandler tests this one first.
            return e.IsDownArrow() && e.ShiftKey;
        }

        /// <summary>
        /// Determines whether the specified  event indicates that the Shift key is held down while the Right arrow key is pressed.
        /// </summary>
        /// <param name="e">An instance of <see cref="KeyboardEventArgs"/> containing information about the keyboard event.</param>
        /// <returns><see langword="true"/> if the "Shift" key is pressed and the "Right" arrow key is pressed; otherwise, <see langword="false"/>.</returns>
        internal static bool IsShiftRight(this KeyboardEventArgs e)
        {
            // Ignores Ctrl, so Ctrl+Shift+Right is treated by ArrowKeyHandler as a Shift move
            // rather than a Ctrl move.
            return e.IsRightArrow() && e.ShiftKey;
        }

        /// <summary>
        /// Determines whether the specified  event indicates that the Shift key is held down while the Left arrow key is pressed.
        /// </summary>
        /// <param name="e">An instance of <see cref="KeyboardEventArgs"/> containing information about the keyboard event.</param>
        /// <returns><see langword="true"/> if the "Shift" key is pressed and the "Left" arrow key is pressed; otherwise, <see langword="false"/>.</returns>
        internal static bool IsShiftLeft(this KeyboardEventArgs e)
        {
            // Same rule as the other Shift-arrow checks: extra modifiers do not make it false.
            return e.IsLeftArrow() && e.ShiftKey;
        }

        /// <summary>
        /// Determines whether the specified <see cref="KeyboardEventArgs"/> indicates that the "Home" key was pressed.
        /// </summary>
        /// <param name="e">An instance of <see cref="KeyboardEventArgs"/> containing information about the keyboard event.</param>
        /// <returns><see langword="true"/> if the "Home" key was pressed; otherwise, <see langword="false"/>.</returns>
        internal static bool IsHome(this KeyboardEventArgs e)
        {
            return e.Key == "Home";
        }

        /// <summary>
        /// Determines whether the specified  event indicates that the "Ctrl" key is held down while the "Home" key is pressed.
        /// </summary>
        /// <param name="e">An instance of <see cref="KeyboardEventArgs"/> containing information about the keyboard event.</param>
        /// <returns><see langword="true"/> if the "Ctrl" key is pressed and the "Home" key is pressed; otherwise, <see langword="false"/>.</returns>

        internal static bool IsCtrlHome(this KeyboardEventArgs e)
        {
            // True whether or not Shift is also held; Ctrl+Shift+Home still gives true.
            return e.IsHome() && e.CtrlKey;
        }

        /// <summary>
        /// Determines whether the specified <see cref="KeyboardEventArgs"/> indicates that the "End" key was pressed.
        /// </summary>
        /// <param name="e">An instance of <see cref="KeyboardEventArgs"/> containing information about the keyboard event.</param>
        /// <returns><see langword="true"/> if the "End" key was pressed; otherwise, <see langword="false"/>.</returns>
        internal static bool IsEnd(this KeyboardEventArgs e)
        {
            return e.Key == "End";
        }

        /// <summary>
        /// Determines whether the specified  event indicates that the "Ctrl" key is held down while the "End" key is pressed.
        /// </summary>
        /// <param name="e">An instance of <see cref="KeyboardEventArgs"/> containing information about the keyboard event.</param>
        /// <returns><see langword="true"/> if the "Ctrl" key is pressed and the "End" key is pressed; otherwise, <see langword="false"/>.</returns>

        internal static bool IsCtrlEnd(this KeyboardEventArgs e)
        {
            // As with Ctrl+Home, extra modifiers are not ruled out, so Ctrl+Shift+End returns
            // true.
            return e.IsEnd() && e.CtrlKey;
        }

        /// <summary>
        /// Determines whether the specified <paramref name="e"/> event indicates that the "Escape" key was pressed.
        /// </summary>
        /// <param name="e">An instance of <see cref="KeyboardEventArgs"/> containing information about the keyboard event.</param>
        /// <returns><see langword="true"/> if the "Escape" key was pressed; otherwise, <see langword="false"/>.</returns>
        internal static bool IsEsc(this KeyboardEventArgs e)
        {
            // The DOM key value for the Esc key is the full word "Escape", not "Esc".
            return e.Key == "Escape";
        }

        /// <summary>
        /// Determines whether the specified <paramref name="e"/> event indicates that the "Page Up" key was pressed.
        /// </summary>
        /// <param name="e">An instance of <see cref="KeyboardEventArgs"/> containing information about the keyboard event.</param>
        /// <returns><see langword="true"/> if the "Page Up" key was pressed; otherwise, <see langword="false"/>.</returns>
        internal static bool IsPageUp(this KeyboardEventArgs e)
        {
            return e.Key == "PageUp";
        }

        /// <summary>
        /// Determines whether the specified <paramref name="e"/> event indicates that the "Page Down" key was pressed.
        /// </summary>
        /// <param name="e">An instance of <see cref="KeyboardEventArgs"/> containing information about the keyboard event.</param>
        /// <returns><see langword="true"/> if the "Page Down" key was pressed; otherwise, <see langword="false"/>.</returns>
        internal static bool IsPageDown(this KeyboardEventArgs e)
        {
            return e.Key == "PageDown";
        }

        /// <summary>
        /// Determines whether the specified <paramref name="e"/> event indicates that the "Alt" and "Ctrl" keys are held down while the "Page Up" key is pressed.
        /// </summary>
        /// <param name="e">An instance of <see cref="KeyboardEventArgs"/> containing information about the keyboard event.</param>
        /// <returns><see langword="true"/> if the "Alt" key and "Ctrl" keys are pressed and the "Page Up" key is pressed; otherwise, <see langword="false"/>.</returns>
        internal static bool IsCtrlAltPageUp(this KeyboardEventArgs e)
        {
            // All three conditions must hold; a press with only Ctrl or only Alt returns false, so
            // GetKeyCombination can let this result override the Alt-only name.
            return e.IsPageUp() && e.CtrlKey && e.AltKey;
        }

        /// <summary>
        /// Determines whether the specified <paramref name="e"/> event indicates that the "Alt" and "Ctrl" keys are held down while the "Page Down" key is pressed.
        /// </summary>
        /// <param name="e">An instance of <see cref="KeyboardEventArgs"/> containing information about the keyboard event.</param>
        /// <returns><see langword="true"/> if the "Alt" key and "Ctrl" keys are pressed and the "Page Down" key is pressed; otherwise, <see langword="false"/>.</returns>
        internal static bool IsCtrlAltPageDown(this KeyboardEventArgs e)
        {
            return e.IsPageDown() && e.CtrlKey && e.AltKey;
        }

        /// <summary>
        /// Determines whether the specified <paramref name="e"/> event indicates that the "W" key is pressed while the "Alt" key is held down.
        /// </summary>
        /// <param name="e">An instance of <see cref="KeyboardEventArgs"/> containing information about the keyboard event.</param>
        /// <returns><see langword="true"/> if the "Alt" key is pressed and the "W" key is pressed; otherwise, <see langword="false"/>.</returns>
        internal static bool IsAltW(this KeyboardEventArgs e)
        {
            // The pattern applies to e.Key only and binds tighter than &&, so this reads as Alt
            // held and key value W in either case; both cases are listed because the key value
            // follows Shift and Caps Lock.
            return e.AltKey && e.Key is "W" or "w";
        }

        /// <summary>
        /// Determines whether the specified <paramref name="e"/> event indicates that the "Alt" key is pressed while the "Page Up" key is pressed.
        /// </summary>
        /// <param name="e">An instance of <see cref="KeyboardEventArgs"/> containing information about the keyboard event.</param>
        /// <returns><see langword="true"/> if the "Alt" key is pressed and the "Page Up" key is pressed; otherwise, <see langword="false"/>.</returns>
        internal static bool IsAltPageUp(this KeyboardEventArgs e)
        {
            // Does not exclude Ctrl, so it is also true for Ctrl+Alt+PageUp; GetKeyCombination
            // therefore runs the Ctrl+Alt test after this one so the fuller combination wins.
            return e.IsPageUp() && e.AltKey;
        }

        /// <summary>
        /// Determines whether the specified keyboard event indicates that the "Alt" key is pressed while the "Page Down" key is pressed.
        /// </summary>
        /// <param name="e">An instance of <see cref="KeyboardEventArgs"/> containing information about the keyboard event.</param>
        /// <returns><see langword="true"/> if the "Alt" key is pressed and the "Page Down" key is pressed; otherwise, <see langword="false"/>.</returns>
        internal static bool IsAltPageDown(this KeyboardEventArgs e)
        {
            return e.IsPageDown() && e.AltKey;
        }

        /// <summary>
        /// Determines whether the specified <paramref name="e"/> event indicates that the "Alt" key is pressed while the "Down Arrow" key is pressed.
        /// </summary>
        /// <param name="e">An instance of <see cref="KeyboardEventArgs"/> containing information about the keyboard event.</param>
        /// <returns><see langword="true"/> if the "Alt" key is pressed and the "Down Arrow" key is pressed; otherwise, <see langword="false"/>.</returns>
        internal static bool IsAltArrowDown(this KeyboardEventArgs e)
        {
            // ArrowKeyHandler only reaches this after the Shift test has failed, so Shift+Alt+Down
            // is reported as "ShiftDown".
            return e.IsDownArrow() && e.AltKey;
        }

        /// <summary>
        /// Determines whether the specified <paramref name="e"/> event indicates that the "ArrowUp" key is pressed while the "Alt" key is held down.
        /// </summary>
        /// <param name="e">An instance of <see cref="KeyboardEventArgs"/> containing information about the keyboard event.</param>
        /// <returns><see langword="true"/> if the "Up Arrow" key is pressed and the "Alt" key is pressed; otherwise, <see langword="false"/>.</returns>
        internal static bool IsAltArrowUp(this KeyboardEventArgs e)
        {
            return e.IsUpArrow() && e.AltKey;
        }

        /// <summary>
        /// Determines whether the specified <paramref name="e"/> event indicates that the "ArrowUp" key is pressed while the "Cltrl" key is held down.
        /// </summary>
        /// <param name="e">An instance of <see cref="KeyboardEventArgs"/> containing information about the keyboard event.</param>
        /// <returns><see langword="true"/> if the "Up Arrow" key is pressed and the "Ctrl" key is pressed; otherwise, <see langword="false"/>.</returns>
        internal static bool IsCtrlArrowUp(this KeyboardEventArgs e)
        {
            // ArrowKeyHandler reaches this only when neither Shift nor Alt is held, because it
            // returns on those first.
            return e.IsUpArrow() && e.CtrlKey;
        }

        /// <summary>
        /// Determines whether the specified keyboard event indicates that the "Cltrl" key is held down while the "Down arrow" key is pressed.
        /// </summary>
        /// <param name="e">An instance of <see cref="KeyboardEventArgs"/> containing information about the keyboard event.</param>
        /// <returns><see langword="true"/> if the "Ctrl" key is pressed and the "Down arrow" key is pressed; otherwise, <see langword="false"/>.</returns>
        internal static bool IsCtrlArrowDown(this KeyboardEventArgs e)
        {
            return e.IsDownArrow() && e.CtrlKey;
        }

        /// <summary>
        /// Determines whether the specified <paramref name="e"/> event indicates that the "Cltrl" key is held down while the "A" key is pressed.
        /// </summary>
        /// <param name="e">An instance of <see cref="KeyboardEventArgs"/> containing information about the keyboard event.</param>
        /// <returns><see langword="true"/> if the "Ctrl" key is pressed and the "A" key is pressed; otherwise, <see langword="false"/>.</returns>
        internal static bool IsCtrlA(this KeyboardEventArgs e)
        {
            // The key value is case-sensitive and becomes "A" when Shift or Caps Lock is active,
            // so both letters are accepted; Ctrl+Shift+A therefore also returns true.
            return e.CtrlKey && e.Key is "A" or "a";
        }

        /// <summary>
        /// Determines whether the specified keyboard event indicates that the "Cltrl" key is held down while the "P" key is pressed.
        /// </summary>
        /// <param name="e">An instance of <see cref="KeyboardEventArgs"/> containing information about the keyboard event.</param>
        /// <returns><see langword="true"/> if the "Ctrl" key is pressed and the "P" key is pressed; otherwise, <see langword="false"/>.</returns>
        internal static bool IsCtrlP(this KeyboardEventArgs e)
        {
            // Ctrl with either case of P; with Shift held the key value is "P", so Ctrl+Shift+P
            // also matches.
            return e.CtrlKey && e.Key is "P" or "p";
        }

        /// <summary>
        /// Determines whether the specified keyboard event indicates that the "Meta" key is held down while the "P" key is pressed.
        /// </summary>
        /// <param name="e">An instance of <see cref="KeyboardEventArgs"/> containing information about the keyboard event.</param>
        /// <returns><see langword="true"/> if the "Meta" key is pressed and the "P" key is pressed; otherwise, <see langword="false"/>.</returns>
        internal static bool IsMetaP(this KeyboardEventArgs e)
        {
            // Same letter test as IsCtrlP but with the Meta flag, which browsers set for the
            // Command key on macOS and the Windows key on Windows.
            return e.MetaKey && e.Key is "P" or "p";
        }

        /// <summary>
        /// Determines whether the specified  event indicates that the "Insert" key was pressed.
        /// </summary>
        /// <param name="e">An instance of <see cref="KeyboardEventArgs"/> containing information about the keyboard event.</param>
        /// <returns><see langword="true"/> if the "Insert" key was pressed; otherwise, <see langword="false"/>.</returns>
        internal static bool IsInsert(this KeyboardEventArgs e)
        {
            // Insert, Delete and F2 compare only the key value and so are true with any modifiers
            // held.
            return e.Key == "Insert";
        }

        /// <summary>
        /// Determines whether the specified keyboard event indicates that the "Delete" key was pressed.
        /// </summary>
        /// <param name="e">An instance of <see cref="KeyboardEventArgs"/> containing information about the keyboard event.</param>
        /// <returns><see langword="true"/> if the "Delete" key was pressed; otherwise, <see langword="false"/>.</returns>
        internal static bool IsDelete(this KeyboardEventArgs e)
        {
            return e.Key == "Delete";
        }

        /// <summary>
        /// Determines whether the specified keyboard event indicates that the "F2" key was pressed.
        /// </summary>
        /// <param name="e">An instance of <see cref="KeyboardEventArgs"/> containing information about the keyboard event.</param>
        /// <returns><see langword="true"/> if the "F2" key was pressed; otherwise, <see langword="false"/>.</returns>
        internal static bool IsF2(this KeyboardEventArgs e)
        {
            return e.Key == "F2";
        }

        /// <summary>
        /// Determines whether the specified <paramref name="e"/> event indicates that the Space key was pressed.
        /// </summary>
        /// <param name="e">An instance of <see cref="KeyboardEventArgs"/> containing information about the keyboard event.</param>
        /// <returns><see langword="true"/> if the Space key was pressed; otherwise, <see langword="false"/>.</returns>
        internal static bool IsSpace(this KeyboardEventArgs e)
        {
            // Unlike the other checks this reads Code, the physical key position, rather than Key,
            // whose value for the space bar is a single space character; Code stays "Space" on any
            // keyboard layout.
            return e.Code == "Space";
        }

        /// <summary>
        /// Determines whether the specified <paramref name="e"/> event indicates that the copy operation (Ctrl+C) was performed.
        /// </summary>
        /// <param name="e">An instance of <see cref="KeyboardEventArgs"/> containing information about the keyboard event.</param>
        /// <returns>
        /// <see langword="true"/> if the "Ctrl" key is pressed and the "C" key is pressed; otherwise, <see langword="false"/>.
        /// </returns>
        internal static bool IsCtrlC(this KeyboardEventArgs e)
        {
            // Uses explicit string comparisons instead of a pattern, but matches the same way as
            // the other letter checks: either case of C with Ctrl held.
            return e.CtrlKey && (e.Key == "C" || e.Key == "c");
        }

        /// <summary>
        /// Determines whether the specified object indicates that the Ctrl and Shift keys are pressed along with the "H" key.
        /// </summary>
        /// <param name="e">An instance of <see cref="KeyboardEventArgs"/> containing information about the keyboard event.</param>
        /// <returns><see langword="true"/> if the "Ctrl" key is pressed and the "Shift" key is pressed and the "H" key is pressed; otherwise, <see langword="false"/>.</returns>
        internal static bool IsCtrlShiftH(this KeyboardEventArgs e)
        {
            // Both Ctrl and Shift are required; with Shift held the key value is usually "H", but
            // Caps Lock can turn it into "h", so both are accepted.
            return e.CtrlKey && e.ShiftKey && e.Key is "H" or "h";
        }

        /// <summary>
        /// Determines whether the specified keyboard event indicates that the "Ctrl" key is held down while the "Space" key is pressed.
        /// </summary>
        /// <param name="e">An instance of <see cref="KeyboardEventArgs"/> containing information about the keyboard event.</param>
        /// <returns><see langword="true"/> if the "Ctrl" key is pressed and the "Space" key is pressed; otherwise, <see langword="false"/>.</returns>
        internal static bool IsCtrlSpace(this KeyboardEventArgs e)
        {
            // Inherits the physical-code test from IsSpace, so it matches the space bar on any
            // layout as long as Ctrl is down.
            return e.CtrlKey && e.IsSpace();
        }

        /// <summary>
        /// Determines whether the specified event represents a Ctrl key combination with the left arrow key.
        /// </summary>
        /// <param name="e">An instance of <see cref="KeyboardEventArgs"/> containing information about the keyboard event.</param>
        /// <returns><see langword="true"/> if the "Ctrl" key is pressed and the "Left Arrow" key is pressed; otherwise, <see langword="false"/>.</returns>
        internal static bool IsCtrlLeftArrow(this KeyboardEventArgs e)
        {
            // Operands are in the opposite order from the other arrow helpers, which does not
            // change the result because both are plain flag and string reads.
            return e.CtrlKey && e.IsLeftArrow();
        }

        /// <summary>
        /// Determines whether the specified event represents a Ctrl key combination with the right arrow key.
        /// </summary>
        /// <param name="e">An instance of <see cref="KeyboardEventArgs"/> containing information about the keyboard event.</param>
        /// <returns><see langword="true"/> if the "Ctrl" key is pressed and the "Right Arrow" key is pressed; otherwise, <see langword="false"/>.</returns>
        internal static bool IsCtrlRightArrow(this KeyboardEventArgs e)
        {
            return e.CtrlKey && e.IsRightArrow();
        }

        /// <summary>
        /// Key is "Meta" when the Meta key is pressed by itself and "Unidentified" when the browser
        /// cannot name the key; GetKeyCombination returns null for both before any other check
        /// runs.
        /// </summary>
        internal static bool IsMetaOrUnidentified(this KeyboardEventArgs e) => e.Key == "Meta" || e.Key == "Unidentified";

        /// <summary>
        /// Determines the key combination pressed in the specified keyboard event.
        /// </summary>
        /// <param name="e">An instance of <see cref="KeyboardEventArgs"/> containing information about the keyboard event.</param>
        /// <returns>
        /// A string representing the key combination pressed, or <see langword="null"/> if no recognized key combination is detected.
        /// </returns>
        public static string GetKeyCombination(this KeyboardEventArgs e)
        {
            // Stays null when no branch matches, which is the value callers get for any key this
            // method does not name, such as a plain letter or a function key other than F2.
            string action = null;

            // Returning here keeps a lone Meta press from falling through; a Meta+P press is still
            // handled because its key value is the letter, not "Meta".
            if (e.IsMetaOrUnidentified())
            {
                return null;
            }

            // The branches are tested in order and only the first matching base key is used, so
            // one event never produces two names.
            if (e.IsEnter())
            {
                // EnterHandler ignores the null it receives and always returns one of the three
                // Enter names.
                action = EnterHandler(e, action);
            }
            else if (e.IsTab())
            {
                // Starts with the plain name and overwrites it only when Shift is held; Ctrl+Tab
                // or Alt+Tab stay "Tab".
                action = "Tab";
                if (e.IsShiftTab())
                {
                    action = "ShiftTab";
                }
            }
            else if (e.IsArrowKey())
            {
                // Delegates so each arrow can have its own set of modifier names; for example
                // Alt+Left has no special name and comes back as "ArrowLeft".
                action = ArrowKeyHandler(e, action);
            }
            else if (e.IsHome())
            {
                action = "Home";
                // Only Ctrl is checked here; Shift+Home and Alt+Home both come back as the plain
                // "Home".
                if (e.IsCtrlHome())
                {
                    action = "CtrlHome";
                }
            }
            else if (e.IsEnd())
            {
                action = "End";
                if (e.IsCtrlEnd())
                {
                    action = "CtrlEnd";
                }
            }
            else if (e.IsSpace())
            {
                // Because Space is matched by physical code, this branch also catches Shift+Space
                // and Alt+Space, which stay "Space"; only Ctrl changes the name.
                action = "Space";
                if (e.IsCtrlSpace())
                {
                    action = "CtrlSpace";
                }
            }
            else if (e.IsEsc())
            {
                action = "Escape";
            }
            else if (e.IsF2())
            {
                // F2, Insert and Delete are reported without regard to modifiers, so Ctrl+Delete
                // gives the same "Delete" as a bare press.
                action = "F2";
            }
            else if (e.IsInsert())
            {
                action = "Insert";
            }
            else if (e.IsDelete())
            {
                action = "Delete";
            }
            else if (e.IsPageDown())
            {
                // The two ifs run one after the other rather than as else-if, so the later, more
                // specific test wins: Ctrl+Alt+PageDown first becomes "AltPageDown" and is then
                // overwritten with "CtrlAltPageDown", while Ctrl+PageDown alone stays "PageDown".
                action = "PageDown";
                if (e.IsAltPageDown())
                {
                    action = "AltPageDown";
                }

                if (e.IsCtrlAltPageDown())
                {
                    action = "CtrlAltPageDown";
                }
            }
            else if (e.IsPageUp())
            {
                // Same override sequence as PageDown: plain name, then the Alt name, then the
                // Ctrl+Alt name if both modifiers are down.
                action = "PageUp";
                if (e.IsAltPageUp())
                {
                    action = "AltPageUp";
                }

                if (e.IsCtrlAltPageUp())
                {
                    action = "CtrlAltPageUp";
                }
            }
            else if (e.IsCtrlA())
            {
                // The letter shortcuts come after every named-key branch, so they are only reached
                // for letter keys; the order also means Ctrl+Meta+P yields "CtrlP" because the
                // Ctrl test comes first.
                action = "CtrlA";
            }
            else if (e.IsCtrlP())
            {
                action = "CtrlP";
            }
            else if (e.IsMetaP())
            {
                action = "MetaP";
            }
            else if (e.IsAltW())
            {
                // Alt+W is the last case; any other key leaves the chain with action still null.
                action = "AltW";
            }

            return action;
        }

        /// <summary>
        /// Handles special key combinations related to the Enter key within a row editor context.
        /// </summary>
        /// <param name="e">The keyboard event arguments containing information about the key that was pressed.</param>
        /// <param name="action">The current action string to potentially modify based on key combinations.</param>
        /// <returns>
        /// The modified action string reflecting any special key combinations (Shift+Enter, Ctrl+Enter).
        /// Returns the original action if no special combination is detected.
        /// </returns>
        private static string EnterHandler(KeyboardEventArgs e, string action)
        {
            // Shift is tested before Ctrl, so a press with both held is reported as "ShiftEnter"
            // and never reaches the Ctrl case.
            if (e.IsShiftEnter())
            {
                return action = "ShiftEnter";
            }

            if (e.IsCtrlEnter())
            {
                return action = "CtrlEnter";
            }

            // Reached for a bare Enter and for Enter with only Alt or Meta held.
            return action = "Enter";
        }

        /// <summary>
        /// Determines the action string based on the arrow key pressed and any modifier keys.
        /// </summary>
        /// <param name="e">The keyboard event arguments.</param>
        /// <param name="action">The default action string to start with.</param>
        /// <returns>The resulting action string based on the arrow key and modifiers pressed.</returns>
        private static string ArrowKeyHandler(KeyboardEventArgs e, string action)
        {
            // The four ifs are not chained with else, but the key value names exactly one arrow,
            // so only one block can run; each block returns as soon as a modifier name fits.
            if (e.IsUpArrow())
            {
                // Set before the modifier tests so that an arrow pressed with no recognised
                // modifier still returns its plain name from the final return.
                action = "ArrowUp";

                // For Up and Down the order is Shift, then Alt, then Ctrl: Ctrl+Shift+Up gives
                // "ShiftUp" and Alt+Ctrl+Up gives "AltUp".
                if (e.IsShiftUp())
                {
                    return action = "ShiftUp";
                }

                if (e.IsAltArrowUp())
                {
                    return action = "AltUp";
                }

                if (e.IsCtrlArrowUp())
                {
                    return action = "CtrlUp";
                }
            }

            // Down mirrors Up, including the Alt case that Left and Right lack.
            if (e.IsDownArrow())
            {
                action = "ArrowDown";
                if (e.IsShiftDown())
                {
                    return action = "ShiftDown";
                }

                if (e.IsAltArrowDown())
                {
                    return action = "AltDown";
                }

                if (e.IsCtrlArrowDown())
                {
                    return action = "CtrlDown";
                }
            }

            if (e.IsLeftArrow())
            {
                // Left and Right check only Shift and then Ctrl, so Alt+Left or Alt+Right fall
                // back to the plain arrow name.
                action = "ArrowLeft";

                if (e.IsShiftLeft())
                {
                    return action = "ShiftLeft";
                }

                if (e.IsCtrlLeftArrow())
                {
                    return action = "CtrlLeft";
                }
            }

            if (e.IsRightArrow())
            {
                action = "ArrowRight";

                if (e.IsShiftRight())
                {
                    return action = "ShiftRight";
                }

                if (e.IsCtrlRightArrow())
                {
                    return action = "CtrlRight";
                }
            }

            // Holds the plain arrow name at this point; the incoming value would only survive if
            // no arrow test matched, which the IsArrowKey gate in the caller rules out.
            return action;
        }
    }
}
