using UnityEngine;

/// <summary>
/// Plain holder; both fields stay null until a caller assigns them.
/// </summary>
public class ZombieMoveData {

	// Zombie
	public Zombie zombie;

	// transofirm data
	public TransformData<Vector3> trasformData;

	// Use this for initialization
	public ZombieMoveData () {
	
	}
	
}
