/*
 * Makes a sprite fall and spin at a random size, then removes it after a fixed number of frames.
 * Start picks the scale once; Update sets the velocity, spins the sprite and counts frames in
 * jikan.
 */
using UnityEngine;

public class kiraRoll : MonoBehaviour {

	float size;
	int destroyTime=30;
	int jikan=1;
	// Use this for initialization
	void Start () {
	
		size=Random.value;
		// Above 0.6 gives scale 0.7, from 0.3 to 0.6 gives 0.6, and 0.3 or below gives 0.9.
		if(size>0.6f){
			transform.localScale=new Vector2(0.7f, 0.7f);
		}else if(size>0.3f){
			transform.localScale=new Vector2(0.6f, 0.6f);
		}else {
			transform.localScale=new Vector2(0.9f, 0.9f);

		}
	}
	
	// Update is called once per frame
	void Update () {
		GetComponent<Rigidbody2D> ().velocity = new Vector2 (0f, -12f);
		if(size>0.5f){
			transform.Rotate(0*Time.deltaTime, 0*Time.deltaTime, 720*Time.deltaTime);
		}else{
			transform.Rotate( 0*Time.deltaTime,  0* Time.deltaTime,-720* Time.deltaTime);
		}

		jikan=jikan+=1;
		// jikan starts at 1 and rises by one per frame, so the object is destroyed on the 29th
		// Update, whatever the frame rate.
		if(destroyTime<=jikan){
			Destroy(this.gameObject);
		}

	
	}
}
