/*
 * Passes every collision on this object to the assigned PlayerVehicle.
 */
using UnityEngine;

public class TrailerCollision: MonoBehaviour
{
	public PlayerVehicle truck;

	private void OnCollisionEnter(Collision collision)
	{
		truck.CollisionFromOutside(collision);
	}
}
