// Stand-in for the Unity engine's Input, KeyCode and 2D physics (colliders and point raycasts), written for this project.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { None = 0, Tab = 9, Return = 13, Escape = 27, A = 97, L = 108 }

    /// <summary>Holds what tests set with the stand-in's own setters. A press or release (and a key press) is seen
    /// during the next frame only, as Unity's GetMouseButtonDown/Up and GetKeyDown are.</summary>
    public static class Input
    {
        static readonly HashSet<int> buttonsDown = new HashSet<int>(), buttonsUp = new HashSet<int>();
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        /// <summary>Screen pixels; the setter is the stand-in's own.</summary>
        public static Vector3 mousePosition { get; set; }
        /// <summary>The setter is the stand-in's own; (0, 0, -1) is a phone lying flat.</summary>
        public static Vector3 acceleration { get; set; } = new Vector3(0, 0, -1);
        public static bool multiTouchEnabled { get; set; } = true;

        public static bool GetMouseButtonDown(int button) => buttonsDown.Contains(button);
        public static bool GetMouseButtonUp(int button) => buttonsUp.Contains(button);
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);

        /// <summary>Stand-in only: presses (true) or releases (false) a mouse button, 0 being the touch or left button.</summary>
        public static void SetMouseButton(int button, bool pressed) => (pressed ? buttonsDown : buttonsUp).Add(button);
        /// <summary>Stand-in only: presses a key.</summary>
        public static void PressKey(KeyCode key) => keysDown.Add(key);

        internal static void EndFrame() { buttonsDown.Clear(); buttonsUp.Clear(); keysDown.Clear(); }
    }

    public abstract class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }
        public abstract bool OverlapPoint(Vector2 point);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        /// <summary>True when the point lies in the box, in the object's own (rotated and scaled) frame.</summary>
        public override bool OverlapPoint(Vector2 point)
        {
            Vector3 p = transform.InverseTransformPoint(new Vector3(point.x, point.y, transform.position.z));
            return Mathf.Abs(p.x - offset.x) <= size.x / 2 && Mathf.Abs(p.y - offset.y) <= size.y / 2;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        /// <summary>The game casts with a zero direction: a query at the origin point. Of the enabled colliders on
        /// active objects that contain it, the one drawn on top: the highest sortingOrder of the object's renderer,
        /// then the nearest to the camera (lowest z), then the later in the hierarchy.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            Collider2D best = null;
            int bestOrder = 0;
            float bestZ = 0;
            foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
            {
                if (!c.enabled || !c.OverlapPoint(origin)) continue;
                int order = c.gameObject.TryGetComponent(out Renderer r) ? r.sortingOrder : 0;
                float z = c.transform.position.z;
                if (best == null || order > bestOrder || order == bestOrder && z <= bestZ) (best, bestOrder, bestZ) = (c, order, z);
            }
            return new RaycastHit2D { collider = best, point = best != null ? origin : Vector2.zero };
        }
    }
}
