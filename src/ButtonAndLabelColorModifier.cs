/*
 * Editor-time recolouring tool. Ticking updateColors makes the next Update apply labelColor to
 * every UILabel, the two button colours to every UIButton state, and buttonNormalColor to sliced
 * UISprites under cameraRoot, including inactive objects.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ButtonAndLabelColorModifier : MonoBehaviour {
	public bool updateColors;
	public GameObject cameraRoot;
	public Color32 labelColor;
	public Color32 buttonNormalColor;
	public Color32 buttonTouchedColor;

	void Start () {
		updateColors = false;
	}
	
	void Update () {
		if(updateColors){
			// Cleared first so that each tick applies the colours only once.
			updateColors = false;

			UILabel[] uiLabels = cameraRoot.GetComponentsInChildren<UILabel>(true);
			if(uiLabels != null){
				foreach(UILabel label in uiLabels){
					label.color = labelColor;
				}
			}

			UIButton[] uiButtons = cameraRoot.GetComponentsInChildren<UIButton>(true);
			if(uiButtons != null){
				foreach(UIButton button in uiButtons){

					button.defaultColor = buttonNormalColor;
					button.disabledColor = buttonNormalColor;
					button.hover = buttonTouchedColor;
					button.pressed = buttonTouchedColor;

					button.UpdateColor(false, true);
				}
			}

			UISprite[] uiSprites = cameraRoot.GetComponentsInChildren<UISprite>(true);
			if(uiSprites != null){
				foreach (UISprite sprite in uiSprites) {
					if(sprite.type == UISprite.Type.Sliced){
						sprite.color = buttonNormalColor;
					}
				}
			}
		}
	
	}
}
