// Stand-in for the game engine's 2D physics and camera (UnityEngine): colliders answer what lies
// under a click, and trigger colliders are told when another collider starts or stops overlapping
// them. The camera maps screen points to the world from its position and z rotation.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        internal Vector2 Center => (Vector2)(transform.position + (Vector3)offset);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
    }

    public struct RaycastHit2D
    {
        internal RaycastHit2D(Collider2D collider) { this.collider = collider; }

        public Collider2D collider { get; }
        public Transform transform => collider?.transform;

        public static implicit operator bool(RaycastHit2D hit) => !(hit.collider is null);
    }

    public static class Physics2D
    {
        private static HashSet<(Collider2D trigger, Collider2D other)> _contacts = new HashSet<(Collider2D, Collider2D)>();

        /// <summary>The active non-trigger collider under the ray's x,y.</summary>
        public static RaycastHit2D GetRayIntersection(Ray ray, float distance)
        {
            // Trigger colliders are skipped and distance is ignored, while Unity by default also
            // hits triggers and stops at the distance. The first collider in scene order wins, not
            // the nearest.
            var hit = ActiveColliders().FirstOrDefault(c => !c.isTrigger && Overlap(c, ray.origin, 0));
            return new RaycastHit2D(hit);
        }

        internal static void Clear() => _contacts.Clear();

        internal static void SendTriggerMessages()
        {
            var colliders = ActiveColliders();
            // No Rigidbody2D is needed here, and only the trigger's object is told, whereas Unity
            // tells both objects.
            var contacts = new HashSet<(Collider2D, Collider2D)>(
                from trigger in colliders where trigger.isTrigger
                from other in colliders where other.gameObject != trigger.gameObject && Overlap(trigger, other)
                select (trigger, other));
            foreach (var (trigger, other) in contacts.Except(_contacts)) Tell(trigger, "OnTriggerEnter2D", other);
            foreach (var (trigger, other) in _contacts.Except(contacts)) Tell(trigger, "OnTriggerExit2D", other);
            _contacts = contacts;
        }

        private static void Tell(Collider2D trigger, string message, Collider2D other)
        {
            if (trigger == null) return;
            foreach (var b in trigger.gameObject._components.OfType<MonoBehaviour>().ToList()) Engine.Send(b, message, other);
        }

        private static List<Collider2D> ActiveColliders()
        {
            return Engine.SceneObjects().Where(go => go.activeInHierarchy)
                .SelectMany(go => go._components).OfType<Collider2D>().Where(c => c.enabled).ToList();
        }

        private static bool Overlap(Collider2D a, Collider2D b)
        {
            if (b is CircleCollider2D circle) return Overlap(a, circle.Center, circle.radius);
            if (a is CircleCollider2D aCircle) return Overlap(b, aCircle.Center, aCircle.radius);
            // Sizes and radii are taken as written, ignoring the transform's scale and rotation,
            // which Unity applies.
            var aSize = ((BoxCollider2D)a).size;
            var bSize = ((BoxCollider2D)b).size;
            return Math.Abs(a.Center.x - b.Center.x) <= (aSize.x + bSize.x) / 2
                   && Math.Abs(a.Center.y - b.Center.y) <= (aSize.y + bSize.y) / 2;
        }

        /// <summary>Whether the collider overlaps a circle (a point when the radius is 0).</summary>
        private static bool Overlap(Collider2D collider, Vector2 point, float radius)
        {
            var center = collider.Center;
            if (collider is CircleCollider2D circle)
            {
                return Vector3.Distance(center, point) <= circle.radius + radius;
            }
            var half = ((BoxCollider2D)collider).size;
            var nearest = new Vector2(Math.Clamp(point.x, center.x - half.x / 2, center.x + half.x / 2),
                Math.Clamp(point.y, center.y - half.y / 2, center.y + half.y / 2));
            return Vector3.Distance(nearest, point) <= radius;
        }
    }

    public class Camera : Behaviour
    {
        private const float PixelsPerUnit = 50;
        private static readonly Vector3 ScreenCenter = new Vector3(400, 300);

        public static Camera main => GameObject.FindGameObjectsWithTag("MainCamera").FirstOrDefault()?.GetComponent<Camera>();

        public Ray ScreenPointToRay(Vector3 screenPoint)
        {
            var local = (screenPoint - ScreenCenter) / PixelsPerUnit;
            var world = transform.position + transform.rotation * new Vector3(local.x, local.y);
            return new Ray(new Vector3(world.x, world.y, transform.position.z), new Vector3(0, 0, 1));
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return ScreenCenter + new Vector3(local.x, local.y) * PixelsPerUnit + new Vector3(0, 0, local.z);
        }
    }
}
