/*
 * Snapshot of one touch: its position, and whether it is pressed or held.
 */
using UnityEngine;

public struct SelfCareTouchInfo {
    public Vector2 pos;
    public bool pressed;
    public bool held;
}
