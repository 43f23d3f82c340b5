/*
 * Holds an inspector-assigned array of level objects and has no behavior.
 */
using UnityEngine;

public class LevelObjects : MonoBehaviour {
	
	public GameObject[] levels;
	
	void Start ()
	{
	}
}
