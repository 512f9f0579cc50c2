// Stand-in for Unity's 2D physics, as plain as the game needs: polygon trigger colliders that send
// OnTriggerEnter2D / OnTriggerStay2D / OnTriggerExit2D each frame while two active colliders of different bodies
// overlap (as in Unity, colliders with no Rigidbody2D are static and never touch each other), and
// Collider2D.OverlapPoint. No forces or contacts.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }

        /// <summary>The shape's outline in world space.</summary>
        internal abstract IEnumerable<Vector2[]> WorldPaths();

        public bool OverlapPoint(Vector2 point)
        {
            foreach (Vector2[] path in WorldPaths())
            {
                bool inside = false;
                for (int i = 0, j = path.Length - 1; i < path.Length; j = i++)
                {
                    if ((path[i].y > point.y) != (path[j].y > point.y) &&
                        point.x < (path[j].x - path[i].x) * (point.y - path[i].y) / (path[j].y - path[i].y) + path[i].x)
                        inside = !inside;
                }
                if (inside) return true;
            }
            return false;
        }

        /// <summary>Two shapes overlap when a corner or the centre of one lies inside the other.</summary>
        internal bool Overlaps(Collider2D other)
        {
            // Unity tests the exact outlines, so two shapes that cross with no corner and no
            // centre of either inside the other touch in Unity but not here.
            if (OverlapPoint(other.transform.position) || other.OverlapPoint(transform.position)) return true;
            foreach (Vector2[] path in other.WorldPaths()) if (path.Any(OverlapPoint)) return true;
            foreach (Vector2[] path in WorldPaths()) if (path.Any(other.OverlapPoint)) return true;
            return false;
        }
    }

    /// <summary>The body that moves its colliders (no forces here).</summary>
    public class Rigidbody2D : Component { }

    public class PolygonCollider2D : Collider2D
    {
        [SerializeField] internal List<Vector2[]> m_Paths = new List<Vector2[]>();

        public int pathCount { get { return m_Paths.Count; } set { while (m_Paths.Count < value) m_Paths.Add(new Vector2[0]); if (m_Paths.Count > value) m_Paths.RemoveRange(value, m_Paths.Count - value); } }
        public Vector2[] points { get { return m_Paths.Count > 0 ? m_Paths[0] : new Vector2[0]; } set { SetPath(0, value); } }
        public Vector2[] GetPath(int index) { return (Vector2[])m_Paths[index].Clone(); }
        public void SetPath(int index, Vector2[] points)
        {
            if (index >= pathCount) pathCount = index + 1;
            m_Paths[index] = (Vector2[])points.Clone();
        }

        internal override IEnumerable<Vector2[]> WorldPaths()
        {
            return m_Paths.Select(path => path.Select(p => (Vector2)transform.TransformPoint(p)).ToArray());
        }
    }

    public static class Physics2D
    {
        internal static void Step(HashSet<KeyValuePair<Collider2D, Collider2D>> touching)
        {
            List<Collider2D> colliders = new List<Collider2D>();
            foreach (GameObject go in Engine.AllGameObjects())
                if (go.activeInHierarchy) colliders.AddRange(go.GetComponents<Collider2D>().Where(c => c.enabled));
            HashSet<KeyValuePair<Collider2D, Collider2D>> now = new HashSet<KeyValuePair<Collider2D, Collider2D>>();
            // There is no isTrigger here, so every overlapping pair on different bodies gets the
            // trigger messages, where Unity sends trigger messages only when at least one of the
            // two colliders is a trigger.
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                    if (colliders[i].attachedRigidbody != colliders[j].attachedRigidbody && colliders[i].Overlaps(colliders[j]))
                        now.Add(new KeyValuePair<Collider2D, Collider2D>(colliders[i], colliders[j]));
            foreach (KeyValuePair<Collider2D, Collider2D> pair in touching.ToList())
            {
                if (now.Contains(pair)) continue;
                touching.Remove(pair);
                Notify(pair, "OnTriggerExit2D");
            }
            foreach (KeyValuePair<Collider2D, Collider2D> pair in now)
            {
                Notify(pair, touching.Add(pair) ? "OnTriggerEnter2D" : "OnTriggerStay2D");
            }
        }

        static void Notify(KeyValuePair<Collider2D, Collider2D> pair, string message)
        {
            if (pair.Key) pair.Key.gameObject.SendMessage(message, pair.Value);
            if (pair.Value) pair.Value.gameObject.SendMessage(message, pair.Key);
        }
    }
}
