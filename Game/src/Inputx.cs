/*
 * Exposes the mouse position as a 2D cursor and keeps a global input-disabled flag that only
 * EnableInput changes.
 */
using UnityEngine;

public static class Inputx {
    public static Vector2 cursorPosition {
        get {
            return Input.mousePosition;
        }
    }

    public static bool IsInputDisabled {
        get;
        private set;
    }

    public static void EnableInput(bool enable) {
        IsInputDisabled = !enable;
    }
}
