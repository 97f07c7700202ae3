/// <summary>
/// Tween helper of the menus; MainMenuControl only fetches its one instance.
/// </summary>
public class MyTween
{
    public static MyTween tw = new MyTween();
}
