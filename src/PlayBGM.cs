/*
 * Starts background music track No at scene start, unless the "Sound" object is already playing a
 * clip of that name, so a shared track continues without restarting.
 */
using UnityEngine;

public class PlayBGM : MonoBehaviour {
		public int No;
		
		void Start () {
				if (GameObject.Find("Sound") != null) {
						if (GameObject.Find("Sound").GetComponent<AudioSource>().clip != null ) {
								// Object.ToString gives "name (Type)", so for No 3 this matches a
								// clip named "3".
								if ((GameObject.Find("Sound").GetComponent<AudioSource>().clip).ToString() != No.ToString() + " (UnityEngine.AudioClip)") {
										Sound.LoadBgm( "BGM" + No.ToString(), No.ToString() );
										Sound.PlayBgm( "BGM" + No.ToString() );
								}
						} else {
								Sound.LoadBgm( "BGM" + No.ToString(), No.ToString() );
								Sound.PlayBgm( "BGM" + No.ToString() );
						}
				} else {
						Sound.LoadBgm( "BGM" + No.ToString(), No.ToString() );
						Sound.PlayBgm( "BGM" + No.ToString() );
				}
		}
		
}
