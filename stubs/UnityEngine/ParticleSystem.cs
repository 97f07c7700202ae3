// Stand-in for Unity's ParticleSystem: Play and Stop switch isPlaying; main.startColor is kept.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        Color startColor = Color.white;

        public bool isPlaying { get; private set; }

        public MainModule main => new MainModule(this);

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        // A copy of the module writes through to its particle system, as in Unity.
        public struct MainModule
        {
            readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public MinMaxGradient startColor
            {
                get => system.startColor;
                set => system.startColor = value.color;
            }
        }

        public struct MinMaxGradient
        {
            public Color color { get; set; }

            public MinMaxGradient(Color color)
            {
                this.color = color;
            }

            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }
    }
}
