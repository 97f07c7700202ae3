// Stand-in for the asset-store joystick package's Joystick. No finger drags a handle here: the
// host sets the touch with SetTouch and lifts it with ReleaseTouch.
using UnityEngine;

public class Joystick : MonoBehaviour
{
    public float Horizontal { get { return input.x; } }
    public float Vertical { get { return input.y; } }
    public Vector2 Direction { get { return new Vector2(Horizontal, Vertical); } }

    protected Vector2 input = Vector2.zero;

    public void SetTouch(Vector2 direction)
    {
        input = direction;
    }

    public void ReleaseTouch()
    {
        input = Vector2.zero;
    }
}
