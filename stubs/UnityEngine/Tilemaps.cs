// Stand-in for Unity's tilemap components: the map's colour and its renderer's material.
namespace UnityEngine.Tilemaps
{
    public class Tilemap : Component
    {
        public Color color { get; set; } = Color.white;
    }

    public class TilemapRenderer : Renderer
    {
    }
}
