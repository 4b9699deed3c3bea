/*
 * On every collision, fires the "Ground" trigger on the Animator of the object named kuma.mdl,
 * which it finds once and caches.
 */
using UnityEngine;

public class groundCheck : MonoBehaviour {
	
	private GameObject KumaMdl;
	
	void  OnCollisionEnter ( Collision collision ){
		
		if(KumaMdl == null){
			KumaMdl = GameObject.Find("kuma.mdl");
		}
		KumaMdl.GetComponent<Animator>().SetTrigger("Ground");
	}
	
}
