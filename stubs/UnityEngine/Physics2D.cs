// Stand-in for the Unity engine API: 2D physics reduced to triggers. Each frame the enabled BoxCollider2D boxes
// on active objects (offset and size scaled by lossyScale, rotation ignored) are tested for overlap, and
// OnTriggerEnter2D/OnTriggerExit2D are sent to both objects as pairs start or stop overlapping. A collider whose
// Rigidbody2D (on its object or a parent) is not simulated takes no part; Physics2D.IgnoreLayerCollision filters pairs,
// and colliders of one body never meet.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

        internal virtual Rect WorldBox => new Rect(transform.TransformPoint(offset), Vector2.zero);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        internal override Rect WorldBox
        {
            get
            {
                Vector3 center = transform.TransformPoint(offset);
                Vector3 scale = transform.lossyScale;
                float w = Math.Abs(size.x * scale.x), h = Math.Abs(size.y * scale.y);
                return new Rect(center.x - w / 2f, center.y - h / 2f, w, h);
            }
        }
    }

    public sealed class Rigidbody2D : Component
    {
        public bool simulated { get; set; } = true;
    }

    public static class Physics2D
    {
        static readonly HashSet<long> ignoredLayers = new HashSet<long>();
        static readonly Dictionary<long, KeyValuePair<Collider2D, Collider2D>> contacts = new Dictionary<long, KeyValuePair<Collider2D, Collider2D>>();

        static long LayerKey(int a, int b) => Math.Min(a, b) * 64L + Math.Max(a, b);

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (ignore)
                ignoredLayers.Add(LayerKey(layer1, layer2));
            else
                ignoredLayers.Remove(LayerKey(layer1, layer2));
        }

        static bool GetIgnoreLayerCollision(int layer1, int layer2) => ignoredLayers.Contains(LayerKey(layer1, layer2));

        static bool Takes(Collider2D c)
        {
            if (!c.isActiveAndEnabled)
                return false;
            Rigidbody2D body = c.attachedRigidbody;
            return body == null || body.simulated;
        }

        /// <summary>
        /// Any two overlapping boxes raise the messages here, with no Rigidbody2D and no trigger
        /// flag needed, unlike Unity, where at least one collider must be a trigger and at least
        /// one of the pair needs a Rigidbody2D. Only enter and exit are sent, never
        /// OnTriggerStay2D, while a pair keeps overlapping.
        /// </summary>
        internal static void Step()
        {
            var colliders = new List<Collider2D>();
            foreach (GameObject go in FrameLoop.SceneObjects())
                if (go.activeInHierarchy)
                    foreach (Component c in go.components)
                        if (c is Collider2D col && Takes(col))
                            colliders.Add(col);
            var boxes = colliders.Select(c => c.WorldBox).ToArray();

            var now = new Dictionary<long, KeyValuePair<Collider2D, Collider2D>>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    if (a.gameObject == b.gameObject || (a.attachedRigidbody != null && a.attachedRigidbody == b.attachedRigidbody) || GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer) || !boxes[i].Overlaps(boxes[j]))
                        continue;
                    long key = Math.Min(a.GetInstanceID(), b.GetInstanceID()) * (long)int.MaxValue + Math.Max(a.GetInstanceID(), b.GetInstanceID());
                    now[key] = new KeyValuePair<Collider2D, Collider2D>(a, b);
                }

            var ended = contacts.Where(p => !now.ContainsKey(p.Key)).ToArray();
            var started = now.Where(p => !contacts.ContainsKey(p.Key)).ToArray();
            contacts.Clear();
            foreach (var p in now)
                contacts[p.Key] = p.Value;
            foreach (var p in ended)
                Send(p.Value, "OnTriggerExit2D");
            foreach (var p in started)
                Send(p.Value, "OnTriggerEnter2D");
        }

        // Like the engine, trigger messages also reach disabled behaviours.
        static void Send(KeyValuePair<Collider2D, Collider2D> pair, string message)
        {
            Deliver(pair.Key, pair.Value, message);
            Deliver(pair.Value, pair.Key, message);
        }

        static void Deliver(Collider2D to, Collider2D other, string message)
        {
            if (!to || !other && message == "OnTriggerEnter2D")
                return;
            foreach (Component c in to.gameObject.components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed)
                    FrameLoop.Call(mb, message, other);
        }
    }
}
