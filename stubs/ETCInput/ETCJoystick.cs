// Stand-in of EasyTouch Controls' ETCJoystick: a component holding the move start and end events, raised by whoever drives it.
using UnityEngine;
using UnityEngine.Events;

public class ETCJoystick : MonoBehaviour
{
    public UnityEvent onMoveStart = new UnityEvent();
    public UnityEvent onMoveEnd = new UnityEvent();
}
