using Model;
using UnityEngine;

namespace Views
{
	/// <summary>
	/// Loop block view: its width tracks the strip of instructions placed inside it, and it resizes
	/// by animating the background over several frames.
	/// </summary>
	public class LoopBlockView : InstructionBlockView
	{
		public BoxCollider2D TopStaticCollider;
		public Collider2D InnerCollider; // InnerStack Loop Collider
		public Transform InnerAttachPoint;          // InnerStack Loop Anchor

		float newSizeProgress;
		bool animateBackgroundSize = false;
		Vector2 initialBackgroundSize;
		Vector2 targetBackgroundSize;

		/// <summary>
		/// Width of the loop's left bar in world units; scales with PixelMeasureFactor and divides
		/// by PPUScale, so it follows the sprite resolution.
		/// </summary>
		private float loopLeftSideBarWidth
		{
			get
			{
				return this.PixelMeasureFactor * 60f / this.PPUScale;
			}
		}
		public Vector3 LoopLeftSideBarWidthVector
		{
			get
			{
				return Managers.ViewManager.TranslateVectorToCanvasVector(Vector3.right * loopLeftSideBarWidth);
			}
		}

		public Vector3 LoopRightSideBarWidthVector
		{
			get
			{
				// The right bar is 182 measured pixels wide, three times the 60 used for the left
				// bar.
				return Managers.ViewManager.TranslateVectorToCanvasVector(Vector3.right * (182f * this.PixelMeasureFactor / this.PPUScale));
			}
		}

		public override float OwnVisualSizeX
		{
			get { return BlockViewRectTransform.sizeDelta.x - RightSideWhitespace; }
		}

		public override float OwnVisualSizeY
		{
			get { return BlockViewRectTransform.sizeDelta.y - BottomWhitespace; }
		}

		public override float OwnBounderySizeX
		{
			get
			{
				if (!CurrentBackgroundSprite)
				{
					return 0f;
				}

				// Subtracting half a pixel keeps the boundary just inside the sprite edge, so
				// neighbours touching the edge do not overlap it.
				return (CurrentBackgroundSprite.rect.width - 0.5f) / PPUScale;
			}
		}

		public override float BottomAnchorFromRightVisualEdge
		{
			get { return (ApplicationSpriteManager.Use2X ? 121f : 61f) / PPUScale - RightSideWhitespace; }
		}

		public override float BottomWhitespace
		{
			get { return (ApplicationSpriteManager.Use2X ? 37f : 18f) / PPUScale; }
		}

		public override float RightSideWhitespace
		{
			get { return (ApplicationSpriteManager.Use2X ? 30f : 15.5f) / PPUScale; }
		}

		public override void SetBackgroundSize()
		{
			// Passing null resizes to the empty-loop size, so this call drops any width
			// contributed by inner instructions.
			SetSizeFromStrip(null);
		}

		protected override void ConfigureStaticColliders()
		{
			// there are no static colliders on the left side of the loop
		}

		protected override void ConfigureDynamicColliders()
		{
			base.ConfigureDynamicColliders();

			// Since the Loop zero in size when moving inside of itself, any component
			// sitting inside of it (like another loop) gets "confused" if in doubt which
			// loop, they overlap with
			// To solve this, the dynamic left collider of is offset, so that it has size even
			// when the loop has size zero
			if (LeftCollider)
			{
				// Shifting by 10 units each call is cumulative, so this must run only once per
				// collider setup.
				LeftCollider.offset = LeftCollider.offset - (Vector2.right * 10f);
			}
		}

        protected override void LateUpdate()
        {
            base.LateUpdate();

            // Currently using Time.frameCount
            if(animateBackgroundSize && frameToWaitFor <= Time.frameCount)
            {
                // Progress rises by deltaTime / SnapSpeedInSeconds each frame, so the resize lasts
                // SnapSpeedInSeconds whatever the frame rate.
                newSizeProgress = Mathf.Clamp01(newSizeProgress + Time.deltaTime / UI.Consts.SnapSpeedInSeconds);
                BlockViewRectTransform.sizeDelta = Vector2.Lerp(initialBackgroundSize, targetBackgroundSize, newSizeProgress);

                // Exact comparison works because Clamp01 returns exactly 1 once the sum reaches or
                // passes it.
                if (newSizeProgress == 1)
                {
                    newSizeProgress = 0;
                    animateBackgroundSize = false;
                }
            }
        }

        // Used to update the size of the Loop after one of the inner Instructions of the Loop has changed
        public void OnInnerInstructionsChanged()
		{
			// Assumes Instruction is a LoopInstruction; any other type makes the cast null and the
			// next line throws.
			Model.LoopInstruction loopInstruction = Instruction as Model.LoopInstruction;
			SetSizeFromStrip(loopInstruction.LeftMostInstructionInsideLoop);
		}

		void SetBackgroundSizeAnimated(Vector2 currentSize, Vector2 sizeToSet)
		{
			// Start it after three frames since we need to wait for ghostblock to snap in place
			frameToWaitFor = Time.frameCount + 3;
			initialBackgroundSize = currentSize;
			targetBackgroundSize = sizeToSet;
			newSizeProgress = 0;
			animateBackgroundSize = true;
		}

		public void SetSizeFromStrip(Instruction stripMostLeft, Instruction potentialGhostStrip = null)
		{
			if (stripMostLeft != null)
			{
				Vector2 newSize = BlockViewRectTransform.sizeDelta;
				// Width = empty loop width, minus the first block's own width, plus the whole
				// strip width. For example 100 - 40 + 120 gives 180.
				newSize.x = OwnBounderySizeX - stripMostLeft.View.OwnVisualSizeX + stripMostLeft.View.TotalVisualSizeX();

				if (potentialGhostStrip != null)
				{
					newSize.x += potentialGhostStrip.View.TotalVisualSizeX();
				}

				// A loop further right in the strip is measured as part of the strip but sits
				// outside this loop, so its width is subtracted again.
				Model.LoopInstruction rightLoop = stripMostLeft.GetFirstRightAdjacentLoop();
				if (rightLoop != null)
				{
					newSize.x -= rightLoop.View.TotalVisualSizeX();
				}
				SetBackgroundSizeAnimated(BlockViewRectTransform.sizeDelta, newSize);
				// The ghost and the top collider take the final size at once; only the visible
				// background animates toward it.
				ghostRectTransform.sizeDelta = newSize;
				TopStaticCollider.size = new Vector2(newSize.x, TopStaticCollider.size.y);
			}
			else
			{
				Vector2 emptyLoopSize = new Vector2(OwnBounderySizeX, OwnBounderySizeY);
				SetBackgroundSizeAnimated(BlockViewRectTransform.sizeDelta, emptyLoopSize);
				ghostRectTransform.sizeDelta = emptyLoopSize;
				TopStaticCollider.size = new Vector2(emptyLoopSize.x, TopStaticCollider.size.y);
			}
		}

		public void AddIcon()
		{
			IconImage.sprite = ApplicationSpriteManager.Instance.Load("LoopWithoutParameter");
		}

		// We want the loop to show the right snap for a loop with parameter or without parameter
		public void SetAllowRightSideSnap(bool allowRightSideSnap)
		{
			// The suffix picks the sprite family; every state sprite below must exist under "Loop"
			// + suffix + its state name.
			string loopSuffix = allowRightSideSnap ? "WithPar" : "WithoutPar";

			BackgroundImageSprite = ApplicationSpriteManager.Instance.Load("Loop" + loopSuffix);
			// The current sprite has to be replaced as well, or the block keeps showing the old
			// shape until its state changes.
			CurrentBackgroundSprite = BackgroundImageSprite;
			BackgroundHighlightImageSprite = ApplicationSpriteManager.Instance.Load("Loop" + loopSuffix +"HighLight");
			BackgroundLiftUpImageSprite = ApplicationSpriteManager.Instance.Load("Loop" + loopSuffix + "Liftup");
			GhostSprite = ApplicationSpriteManager.Instance.Load("Loop" + loopSuffix + "Ghost");
		}

        public override void PostFactoryInitialize()
        {
            base.PostFactoryInitialize();
			// The inner stack starts just right of the left bar.
			InnerAttachPoint.position = transform.position + Vector3.right * loopLeftSideBarWidth;
        }

        // Controls the Colliders on the Loop depending if it contatins a Parameter
        public override void InstructionDidLooseParameter(Instruction instruction)
		{			
			SetAllowRightSideSnap(false);
		}

		// Controls the Colliders on the Loop depending if it contatins a Parameter
		public override void InstructionDidGainParameter(Instruction instruction)
		{		
			SetAllowRightSideSnap(true);
		}
	}
}
