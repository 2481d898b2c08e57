using UnityEngine;

/// <summary>
/// Plain holder; both fields stay null until a caller assigns them.
/// </summary>
public class ZombieMoveData {

	// Zombie
	public Zombie zombie;

	// transform data
	public TransformData<Vector3> transformData;

	// Use this for initialization
	public ZombieMoveData () {
	
	}
	
}
