// Stand-in for the Unity engine's physics, kept plain: axis-aligned boxes from each collider's position and scale.
using System.Linq;

namespace UnityEngine
{
    public class Collider : Behaviour
    {
        public bool isTrigger;

        internal virtual Vector3 Center => Vector3.zero;
        internal virtual Vector3 Size => Vector3.one;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override Vector3 Center => center;
        internal override Vector3 Size => size;
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
    }

    public class CharacterController : Collider
    {
        public Vector3 center;
        public float height = 2;
        public float radius = 0.5f;
        public float stepOffset = 0.3f;

        internal override Vector3 Center => center;
        internal override Vector3 Size => new Vector3(radius * 2, height, radius * 2);

        // Moves by the motion; the feet stop on the highest solid top between where they end and stepOffset above
        // where they were, so the controller neither falls through a collider below nor misses a low step.
        public void Move(Vector3 motion)
        {
            Vector3 p = transform.position + motion;
            float bottom = center.y - height / 2;
            float oldFeet = transform.position.y + bottom, feet = p.y + bottom;
            foreach (var (c, min, max) in Host.Boxes().Where(b => !b.c.isTrigger && b.c != this))
            {
                if (p.x >= min.x && p.x <= max.x && p.z >= min.z && p.z <= max.z && max.y >= feet && max.y <= oldFeet + stepOffset)
                    feet = max.y;
            }
            transform.position = new Vector3(p.x, feet - bottom, p.z);
        }
    }

    public static class Physics
    {
        public static Collider[] OverlapSphere(Vector3 position, float radius) =>
            Host.Boxes().Where(b =>
            {
                var closest = new Vector3(Mathf.Clamp(position.x, b.min.x, b.max.x), Mathf.Clamp(position.y, b.min.y, b.max.y),
                    Mathf.Clamp(position.z, b.min.z, b.max.z));
                return (closest - position).magnitude <= radius;
            }).Select(b => b.c).ToArray();
    }
}
