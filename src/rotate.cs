/*
 * Spins this object by axisSpeed degrees per second, starting from a random yaw if startRot is
 * set.
 */
using UnityEngine;

public class rotate : MonoBehaviour {
	public Vector3 axisSpeed = new Vector3(0, 90, 0);
	public bool startRot = true;

	void Start(){
		if (startRot) {
			transform.Rotate(new Vector3(0, Random.Range(0,360), 0));		//生成角度
		}
	}

	void Update ()
	{
		transform.Rotate(axisSpeed * Time.deltaTime);								//自身回転
	}
	
}
