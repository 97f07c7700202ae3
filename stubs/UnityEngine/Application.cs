// Stand-in for Unity's Application and Screen: settings are kept and do nothing; the screen is a
// fixed 1920 x 1080 display.
namespace UnityEngine
{
    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;

        public static Resolution currentResolution => new Resolution { width = 1920, height = 1080 };

        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }
}
