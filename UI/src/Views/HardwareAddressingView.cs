/*
 * Lays out a grid of hardware-addressing cells over this view's RectTransform and places
 * IndexImage over the cell that matches Port's hub and connector side. Start picks the background
 * sprite and row count from Port (one row for Internal, two otherwise), then splits the rect's
 * sizeDelta into per-cell sizes. MoveIndexImage turns those sizes into an offset from this view's
 * position. Assigning Port repositions the image at once, and Start repositions it again once the
 * cell sizes exist. Pointer-down events are forwarded as DidSingleTap.
 */
using Hardware;
using System;
using Managers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Views
{
    public class HardwareAddressingView : MonoBehaviour
    {
        /// <summary>
        /// Gap between neighbouring cells; it is subtracted when cell sizes are computed and added
        /// back to each step when the index image is offset.
        /// </summary>
        private const float PanelSpacing = 1f;
        
        public Image IndexImage;
        public Image HardwareAdressingBackgroundImage;

        /// <summary>
        /// Both counts are settable, but Start overwrites noOfRows whenever Port is set, so only
        /// the column count set from outside takes effect.
        /// </summary>
        private int noOfRows = 2;
        private int noOfColumns = 3;

        private HorizontalLayoutGroup horizontalLayoutGroup;
        /// <summary>
        /// Per-cell width and height, filled only by Start; until then they are zero, so a Port
        /// assigned earlier places the index image with offsets built from PanelSpacing alone.
        /// </summary>
        private float singleHardwarePanelSizeDeltaX;
        private float singleHardwarePanelSizeDeltaY;

        private HardwarePort port;
        public int NoOfRows
        {
            get { return noOfRows; }
            set { noOfRows = value; }
        }

        public int NoOfColumns
        {
            get { return noOfColumns; }
            set { noOfColumns = value; }
        }

        public HardwarePort Port
        {
            get { return port; }
            // Repositions the index image on every assignment, so changing the port after Start
            // moves it without recomputing cell sizes or the background.
            set
            {
                port = value;
                MoveIndexImage();
            }
        }

        public event EventHandler DidSingleTap;

        private void Start()
        {
            // With no Port at Start nothing is laid out and the cell sizes stay zero.
            if (Port != null)
            {
                var rectTransform = GetComponent<RectTransform>();
                if (Port != null && Port.ConnectorSide != HardwarePort.HardwarePortHubConnectorSide.Internal)
                {
                    HardwareAdressingBackgroundImage.sprite = ApplicationSpriteManager.Instance.Load("HardwareAddressingCellMultiBackground");
                    noOfRows = 2;
                }
                else
                {
                    HardwareAdressingBackgroundImage.sprite = ApplicationSpriteManager.Instance.Load("HardwareAddressingCellInternalBackground");
                    noOfRows = 1;
                }

                // Gaps between columns plus 2 extra units. Example: a 154×63 rect with 3 columns
                // and 2 rows gives corrections 4 and 3, so each cell is (154−4)/3 = 50 wide and
                // (63−3)/2 = 30 high; an Internal port with one row and height 62 gets a cell 60
                // high.
                var spacingCorrectionX = (NoOfColumns == 1 ? 0 : (NoOfColumns - 1) * PanelSpacing) + 2f;
                var spacingCorrectionY = (NoOfRows == 1 ? 0 : (NoOfRows - 1) * PanelSpacing) + 2f;

                singleHardwarePanelSizeDeltaX = (rectTransform.sizeDelta.x - spacingCorrectionX) / NoOfColumns;
                singleHardwarePanelSizeDeltaY = (rectTransform.sizeDelta.y - spacingCorrectionY) / NoOfRows;

                // Must follow the size calculation, since the offsets depend on it.
                MoveIndexImage();
            }
        }

        /// <summary>
        /// Ignores the event data; its BaseEventData parameter fits an EventTrigger callback rather
        /// than IPointerDownHandler.
        /// </summary>
        public void OnPointerDown(BaseEventData eventData)
        {
            OnSingleTap(EventArgs.Empty);
        }

        /// <summary>
        /// Hub chooses the column: One shifts one cell step left, Two stays on this view's x, Three
        /// shifts one step right. Connector side chooses the row: Left and Internal move half a
        /// step down, Right one and a half steps down. Each offset goes through
        /// ViewManager.TranslateVectorToCanvasVector before being added to the world position.
        /// </summary>
        private void MoveIndexImage()
        {
            if (Port != null)
            {
                var hub = Port.Hub;
                // A hub value outside One, Two and Three leaves the image untouched without a
                // warning.
                switch (hub)
                {
                    case HardwarePort.HardwarePortHub.One:
                        switch (Port.ConnectorSide)
                        {
                            case HardwarePort.HardwarePortHubConnectorSide.Left:
                                IndexImage.sprite = ApplicationSpriteManager.Instance.Load("hw_adr_11");
                                IndexImage.transform.position = transform.position + ViewManager.TranslateVectorToCanvasVector(-1f * Vector3.right * (singleHardwarePanelSizeDeltaX + PanelSpacing) + Vector3.down * (singleHardwarePanelSizeDeltaY + PanelSpacing) * .5f);
                                return;
                            case HardwarePort.HardwarePortHubConnectorSide.Right:
                                IndexImage.sprite = ApplicationSpriteManager.Instance.Load("hw_adr_12");
                                IndexImage.transform.position = transform.position + ViewManager.TranslateVectorToCanvasVector(-1f * Vector3.right * (singleHardwarePanelSizeDeltaX + PanelSpacing) + Vector3.down * (singleHardwarePanelSizeDeltaY + PanelSpacing) * 1.5f);
                                return;
                            // Internal reuses the Left sprite and position, matching the
                            // single-row layout Start sets for it.
                            case HardwarePort.HardwarePortHubConnectorSide.Internal:
                                IndexImage.sprite = ApplicationSpriteManager.Instance.Load("hw_adr_11");
                                IndexImage.transform.position = transform.position + ViewManager.TranslateVectorToCanvasVector(-1f * Vector3.right * (singleHardwarePanelSizeDeltaX + PanelSpacing) + Vector3.down * (singleHardwarePanelSizeDeltaY + PanelSpacing) * .5f);
                                return;
                            default:
                                Debug.LogWarning("Unsupported connector side when determining hardware addressing image index position");
                                return;
                        }
                    case HardwarePort.HardwarePortHub.Two:
                        switch (Port.ConnectorSide)
                        {
                            case HardwarePort.HardwarePortHubConnectorSide.Left:
                                IndexImage.sprite = ApplicationSpriteManager.Instance.Load("hw_adr_21");
                                IndexImage.transform.position = transform.position + ViewManager.TranslateVectorToCanvasVector(Vector3.down * (singleHardwarePanelSizeDeltaY + PanelSpacing) * .5f);
                                return;
                            case HardwarePort.HardwarePortHubConnectorSide.Right:
                                IndexImage.sprite = ApplicationSpriteManager.Instance.Load("hw_adr_22");
                                IndexImage.transform.position = transform.position + ViewManager.TranslateVectorToCanvasVector(Vector3.down * (singleHardwarePanelSizeDeltaY + PanelSpacing) * 1.5f);
                                return;
                            case HardwarePort.HardwarePortHubConnectorSide.Internal:
                                IndexImage.sprite = ApplicationSpriteManager.Instance.Load("hw_adr_21");
                                IndexImage.transform.position = transform.position + ViewManager.TranslateVectorToCanvasVector(Vector3.down * (singleHardwarePanelSizeDeltaY + PanelSpacing) * .5f);
                                return;
                            default:
                                Debug.LogWarning("Unsupported connector side when determining hardware addressing image index position");
                                return;
                        }
                    case HardwarePort.HardwarePortHub.Three:
                        switch (Port.ConnectorSide)
                        {
                            case HardwarePort.HardwarePortHubConnectorSide.Left:
                                IndexImage.sprite = ApplicationSpriteManager.Instance.Load("hw_adr_31");
                                IndexImage.transform.position = transform.position + ViewManager.TranslateVectorToCanvasVector(Vector3.right * (singleHardwarePanelSizeDeltaX + PanelSpacing)
                                    + Vector3.down * (singleHardwarePanelSizeDeltaY + PanelSpacing) * .5f);
                                return;
                            case HardwarePort.HardwarePortHubConnectorSide.Right:
                                IndexImage.sprite = ApplicationSpriteManager.Instance.Load("hw_adr_32");
                                IndexImage.transform.position = transform.position + ViewManager.TranslateVectorToCanvasVector(Vector3.right * (singleHardwarePanelSizeDeltaX + PanelSpacing) +
                                    Vector3.down * (singleHardwarePanelSizeDeltaY + PanelSpacing) * 1.5f);
                                return;
                            case HardwarePort.HardwarePortHubConnectorSide.Internal:
                                IndexImage.sprite = ApplicationSpriteManager.Instance.Load("hw_adr_31");
                                IndexImage.transform.position = transform.position + ViewManager.TranslateVectorToCanvasVector(Vector3.right * (singleHardwarePanelSizeDeltaX + PanelSpacing) +
                                    Vector3.down * (singleHardwarePanelSizeDeltaY + PanelSpacing) * .5f);
                                return;
                            default:
                                Debug.LogWarning("Unsupported connector side when determining hardware addressing image index position");
                                return;
                        }
                }
            }
        }

        public void OnSingleTap(EventArgs e)
        {
            // Copying the delegate to a local keeps the null check and the call on the same
            // invocation list even if a subscriber detaches in between.
            var handler = DidSingleTap;
            handler?.Invoke(this, e);
        }
    }
}
