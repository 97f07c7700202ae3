// Stand-in for Unity's renderers and render assets (Renderer, SpriteRenderer, TrailRenderer,
// LineRenderer, Light, Material, Sprite): they keep their settings and draw nothing.
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get; set; }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public bool emitting { get; set; } = true;
    }

    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[2];

        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;

        public void SetPosition(int index, Vector3 position)
        {
            positions[index] = position;
        }
    }

    public class Light : Behaviour
    {
    }

    public class Material : Object
    {
        public Color color { get; set; } = Color.white;
    }

    public class Sprite : Object
    {
    }
}
