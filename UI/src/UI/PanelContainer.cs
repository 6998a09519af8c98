namespace UI
{
	using UnityEngine;

	/// <summary>
	///    Initalizes the palette and containers in the canvas. 
	/// </summary>
	public class PanelContainer : BaseUIElement
	{
		public GameObject PalettePanel;

		public static PanelContainer Instance;
		
		/// <summary>
		/// Sets the instance for this class and initializes the related obects
		/// </summary>
		public override void InitializeFromAwake() 
		{
			Instance = this;

            // The palette is put first among siblings so hub panels and other children added later
            // draw on top of it.
            this.InitializeElement(this.PalettePanel).transform.SetAsFirstSibling();
		}

	}
}
