/*
 * Editor helper. Ticking addLevelData makes the next Update gather the transforms of every active
 * Rigidbody on this object and its children into LevelData on the same object, if that component
 * exists.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LevelDataAdder : MonoBehaviour {
	public bool addLevelData;

	void Start () {
		addLevelData = false;
	}
	
	void Update () {
		if(addLevelData){
			addLevelData = false;
			
			LevelData levelData = gameObject.GetComponent<LevelData>();
			
			if(levelData){
				Rigidbody[] rigidBodies = gameObject.GetComponentsInChildren<Rigidbody>();
				Transform[] rigidTransforms = new Transform[rigidBodies.Length];
				for(int i = 0; i < rigidBodies.Length; i ++){
					rigidTransforms[i] = rigidBodies[i].transform;
				}
				levelData.rigidBodies = rigidTransforms;
			}
		}
	}
}
