/*
 * Switches the programming canvas between direct rendering and rendering through an off-screen
 * texture that also feeds the capture tool's live preview. Start registers the singleton and
 * caches the Camera, which RenderProgrammingCanvasThroughRenderTexture then needs. Enabling points
 * the camera, the raw image and the preview at one screen-sized texture created on first read.
 * Disabling releases that texture and hands the canvas back to the main camera.
 */
using UI;
using UnityEngine;
using UnityEngine.UI;

public class ProgrammingCamera : MonoBehaviour
{
    private static ProgrammingCamera instance;

    public RenderTexture ProgrammingRenderTexture
    {
        get
        {
            // Created on first read at the current screen size, with no depth buffer.
            if(programmingRenderTexture == null)
            {
                programmingRenderTexture = new RenderTexture(Screen.width, Screen.height, 0);
            }
            return programmingRenderTexture;
        }
        private set
        {
            programmingRenderTexture = value;
        }
    }
    private RenderTexture programmingRenderTexture;
    public RawImage ProgrammingRawImage;
    private Camera programmingCamera;

    public static ProgrammingCamera Instance
    {
        get
        {
            return instance;
        }
    }
    private void Start()
    {
        instance = this;
        programmingCamera = GetComponent<Camera>();
    }

    public void RenderProgrammingCanvasThroughRenderTexture(bool enabled)
    {
        // Unity's bool conversion is false once this component is destroyed, so a call arriving
        // afterwards does nothing.
        if (this)
        {
            if (enabled)
            {
                programmingCamera.targetTexture = ProgrammingRenderTexture;

                ProgrammingRawImage.texture = ProgrammingRenderTexture;

                CaptureToolPane.Instance.LivePreviewRawImage.color = Color.white;
                // The preview shows only a horizontal band of the texture, starting at
                // CanvasCaptureY and CanvasCaptureYHeight tall in UV units.
                CaptureToolPane.Instance.LivePreviewRawImage.uvRect = new Rect(0, Consts.CanvasCaptureY, 1, Consts.CanvasCaptureYHeight);

                CaptureToolPane.Instance.LivePreviewRawImage.texture = ProgrammingRenderTexture;
                // Matches the preview's aspect to that band: for a 1920×1080 texture and a band
                // height of 0.5 the ratio is 1920 / 540 ≈ 3.56.
                CaptureToolPane.Instance.LivePreviewRawImage.GetComponent<AspectRatioFitter>().aspectRatio = ProgrammingRenderTexture.width / (ProgrammingRenderTexture.height * Consts.CanvasCaptureYHeight);
                ProgrammingCanvas.Instance.Canvas.worldCamera = GetComponent<Camera>();
            }
            else
            {
                if (ProgrammingRenderTexture != null)
                {
                    programmingCamera.targetTexture = null;
                    ProgrammingRenderTexture.DiscardContents();
                    ProgrammingRenderTexture.Release();
                    ProgrammingRenderTexture = null;
                    ProgrammingRawImage.texture = null;
                }

                CaptureToolPane.Instance.LivePreviewRawImage.color = Consts.CaptureToolLivePreviewBackgroundColor;
                CaptureToolPane.Instance.LivePreviewRawImage.uvRect = new Rect(0, 0, 1, 1);
                if (ProgrammingCanvas.Instance.Canvas)
                {
                    ProgrammingCanvas.Instance.Canvas.worldCamera = Camera.main;
                }
            }

            CaptureToolPane.Instance.LivePreviewRawImage.enabled = enabled;
            ProgrammingRawImage.enabled = enabled;
            programmingCamera.enabled = enabled;
        }
    }
}
