/*
 * Editor helper. Ticking addLevelObjects fills levelObjects.levels with children named 1, 2, 3 and
 * so on. Slot i holds child i+1, and it stays null if no child has that name.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LevelObjectsAdder : MonoBehaviour {
	public LevelObjects levelObjects;
	public bool addLevelObjects;

	void Start () {
		addLevelObjects = false;
	}

	void Update () {
		if(addLevelObjects){
			addLevelObjects = false;

			int childCount = transform.childCount;

			GameObject[] levelGos = new GameObject[childCount];

			for(int i = 0; i < childCount; i++){
				Transform childGo = transform.FindChild((i+1).ToString());
				if(childGo)
					levelGos[i] = childGo.gameObject;
			}
			levelObjects.levels = levelGos;
		}
	}

}
