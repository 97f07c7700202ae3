// Stand-in for Unity's 2D physics: Rigidbody2D and ForceMode2D. A body integrates its forces, drag and
// velocity at each fixed step (Physics2D.Simulate) and moves its transform; there is no gravity.
namespace UnityEngine
{
    public enum ForceMode2D
    {
        Force = 0,
        Impulse = 1
    }

    public class Rigidbody2D : Component
    {
        Vector2 force;

        public Vector2 velocity { get; set; }
        public float drag { get; set; }
        public float mass { get; set; } = 1f;

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (mode == ForceMode2D.Impulse)
            {
                velocity += force / mass;
            }
            else
            {
                // A force acts over the next step.
                this.force += force;
            }
        }

        public void AddRelativeForce(Vector2 relativeForce, ForceMode2D mode = ForceMode2D.Force)
        {
            Vector3 right = transform.right;
            AddForce(new Vector2(right.x * relativeForce.x - right.y * relativeForce.y, right.y * relativeForce.x + right.x * relativeForce.y), mode);
        }

        internal void Step(float dt)
        {
            Vector2 v = velocity + force * (dt / mass);
            force = Vector2.zero;
            v *= 1f / (1f + drag * dt);
            velocity = v;

            Vector3 position = transform.position;
            position.x += v.x * dt;
            position.y += v.y * dt;
            transform.position = position;
        }
    }
}
