/*
 * Covers a ball with copies of cornObj laid out in Ystep rings of Xstep positions, skipping even
 * positions on the end rings. With the defaults this gives 5×10−10 = 40 copies.
 */
using UnityEngine;

public class mirrorBall : MonoBehaviour {
	public GameObject cornObj;		//このキューブをはっつける
	public int Xstep = 10;						//X座標の回転分割数
	public int Ystep = 5;						//y座標の分割数
	public float arc = 5f;					//円周の電球同士の距離
	public float YboundsSize=2f;			//上下端の距離（絶対値）
	public static int cornCount;		//生成数

	void Start() {
		cornCount = 0;				//生成総数
		for (int i = 0; i < Ystep; i++) {	//uvゼロ位置から出発
			for (int j = 0; j < Xstep; j++) {	//１ループ
				// Radius shrinks away from the middle ring. With arc 5 and Ystep 5, ring 0 gets
				// 5/3 and ring 2 gets 5.
				float tmp_arc = arc / (Mathf.Abs (i-Ystep/2)+1);
				if(i==0 && j%2==0 || i==Ystep-1 && j%2==0){continue;}//スキップ処理,xが偶数だったら
				GameObject go = Instantiate (cornObj, (this.transform.position+new Vector3(tmp_arc,0,0)), this.transform.rotation) as GameObject;
				cornCount++;
				// Integer division: Xstep 10 gives 36° steps, and even rings are shifted by 18°.
				float space = j*(360/Xstep);
				if(i%2==0){space += 360/Xstep/2;}
				float r = Vector3.Distance(this.transform.position, go.transform.position);
				float theta = space * 0.0174532925f;//ラジアン変換
				float space_Ythread = YboundsSize/(Ystep-1)*i-YboundsSize/2f;

				go.transform.position = new Vector3 ( this.transform.position.x + r*Mathf.Cos(theta),this.transform.position.y + space_Ythread,this.transform.position.z + r*Mathf.Sin(theta));

				// Each copy is cast inward and placed at the hit point, so a collider must lie
				// within 100 units.
				Ray ray = new Ray( go.transform.position, -(go.transform.position-this.transform.position).normalized);
				RaycastHit hit = new RaycastHit();
				Physics.Raycast( ray, out hit, 100f ); 
				
				go.transform.position = hit.point;
				go.transform.LookAt(hit.normal);	
				go.transform.localRotation = Quaternion.FromToRotation(Vector3.up,hit.normal);

				go.transform.parent = this.transform;
			}		
		}
	}

}
