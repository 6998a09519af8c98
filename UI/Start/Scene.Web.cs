// The web tabs' parts of the scene: the project library's sub-button and the model library's two
// (inspiration, programming), each in its group's row of sub-buttons, which is shown while its tab
// is open, as are the notes tool's buttons.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Start
{
	public static partial class Scene
	{
		static partial void BuildWebArea(GameObject canvas)
		{
			var library = canvas.GetComponentInChildren<LibraryTopBarGroup>(true);
			library.ContentLibrarySubButtonGroup = Child(library.gameObject, "ContentLibrarySubButtonGroup");
			library.ContentLibrarySubButtonLayout = SubButton(library.ContentLibrarySubButtonGroup, "ContentLibrarySubButton", library.OnSubContentLibrary);
			library.ContentLibrarySubButtonImage = library.ContentLibrarySubButtonLayout.GetComponent<Image>();

			var models = canvas.GetComponentInChildren<ModelsTopBarGroup>(true);
			models.ContentModelsSubButtonGroup = Child(models.gameObject, "ContentModelsSubButtonGroup");
			models.ContentModelsSubButton1Layout = SubButton(models.ContentModelsSubButtonGroup, "ModelLibraryInspiration", models.OnModelLibraryInspiration);
			models.ContentModelsSubButton1Image = models.ContentModelsSubButton1Layout.GetComponent<Image>();
			models.ContentModelsSubButton2Layout = SubButton(models.ContentModelsSubButtonGroup, "ModelLibraryProgramming", models.OnModelLibraryProgramming);
			models.ContentModelsSubButton2Image = models.ContentModelsSubButton2Layout.GetComponent<Image>();

			library.ContentLibrarySubButtonGroup.SetActive(false);
			models.ContentModelsSubButtonGroup.SetActive(false);
			canvas.GetComponentInChildren<SDTTopBarGroup>(true).SDTSubButtonGroup.SetActive(false);
		}

		static LayoutElement SubButton(GameObject group, string name, UnityAction onClick)
		{
			GameObject button = Child(group, name, typeof(Image), typeof(LayoutElement), typeof(Button));
			button.GetComponent<Button>().onClick.AddListener(onClick);
			return button.GetComponent<LayoutElement>();
		}
	}
}
