// Stand-in for the Unity engine API: Camera (an orthographic mapping between screen and world), Canvas,
// CanvasGroup and renderers as plain state; nothing is rendered.
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        // The enabled camera tagged MainCamera on an active object.
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));

        public float orthographicSize { get; set; } = 5f;

        float UnitsPerPixel => 2f * orthographicSize / Screen.height;

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * UnitsPerPixel, c.y + (p.y - Screen.height / 2f) * UnitsPerPixel, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            Vector3 c = transform.position;
            return new Vector3((w.x - c.x) / UnitsPerPixel + Screen.width / 2f, (w.y - c.y) / UnitsPerPixel + Screen.height / 2f, w.z - c.z);
        }

        public RenderTexture targetTexture { get; set; }

        public void Render() { }
    }

    public sealed class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
        public float planeDistance { get; set; } = 100f;
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }

    public struct Bounds
    {
        public Vector3 center;
        public Vector3 size;

        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
    }

    public class Renderer : Component
    {
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    // The sprite's world box: its rect in units (pixels / pixelsPerUnit) scaled by the object's lossyScale.
    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public string sortingLayerName { get; set; } = "Default";

        public override Bounds bounds
        {
            get
            {
                if (sprite == null)
                    return base.bounds;
                Vector3 scale = transform.lossyScale;
                var size = new Vector3(sprite.rect.width / sprite.pixelsPerUnit * Mathf.Abs(scale.x), sprite.rect.height / sprite.pixelsPerUnit * Mathf.Abs(scale.y), 0f);
                return new Bounds(transform.position, size);
            }
        }
    }

    public sealed class GUITexture : Behaviour { }
}
