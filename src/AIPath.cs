/*
 * Finds the node nearest a position and steps forward around the loop; each call also gives the
 * node before, wrapping index 0 round to the last one.
 */
using UnityEngine;

/// <summary>
/// A loop of nodes that an AI-driven vehicle follows in order.
/// </summary>
public class AIPath : MonoBehaviour {
	public Transform[] nodes;

	public void GetClosestNode(Vector3 position, out Transform node, out Transform prevNode, out int nodeNumber){
		nodeNumber = 0;
		// Only a strictly closer node replaces the pick, so ties keep the lower index.
		for(int i = 1; i < nodes.Length; i++){
			if(Vector3.Distance(position, nodes[i].position) < Vector3.Distance(position, nodes[nodeNumber].position)){
				nodeNumber = i;
			}
		}
		node = nodes[nodeNumber];
		prevNode = nodes[(nodeNumber + nodes.Length - 1) % nodes.Length];
	}

	public void GetNextNode(out Transform node, out Transform prevNode, ref int nodeNumber){
		prevNode = nodes[nodeNumber];
		nodeNumber = (nodeNumber + 1) % nodes.Length;
		node = nodes[nodeNumber];
	}
}
