/*
 * Moves the checkpoint to a given z while keeping its x and y.
 */
using UnityEngine;

public class Checkpoint : MonoBehaviour {
	public void Init(int _position){
		Vector3 newPos = this.transform.position;
		newPos.z = _position;
		this.transform.position = newPos;
	}
}
