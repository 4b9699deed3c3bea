/*
 * Spawns the entry or exit effect prefab as a child of this object, unless isOff is set. The
 * effect sits at the local origin, tilted -90 degrees on X.
 */
using UnityEngine;

public class kumaAnime : MonoBehaviour {

		public GameObject inEffect;
		public GameObject outEffect;

		public bool isOff = false;//テスト用

		//入場エフェクト
		void InEff(){
				if (isOff) return;
				GameObject work = GameObject.Instantiate (inEffect);
				SetParentThis (work);
		}
		//退場エフェクト
		void outEff(){
				if (isOff) return;
				GameObject work = GameObject.Instantiate (outEffect);
				SetParentThis (work);
		}
		void SetParentThis(GameObject go){
				go.transform.parent = this.transform;
				go.transform.localPosition = Vector3.zero;
				Quaternion rot = Quaternion.identity;
				// The tilt is local, so the effect turns with this object.
				rot.eulerAngles = new Vector3 (-90, 0, 0);
				go.transform.localRotation = rot;
		}
}
