// Stand-in for the asset-store joystick package's FixedJoystick, the joystick that stays where it
// was placed.
public class FixedJoystick : Joystick
{
    /// <summary>
    /// GameManager calls this after a resolution change. Nothing is drawn here, so there is no
    /// screen layout to work out again.
    /// </summary>
    public void JoystickSetup()
    {
    }
}
