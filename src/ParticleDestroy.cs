/*
 * Destroys its own GameObject on a timer. Start always schedules removal after killTime seconds,
 * and Set or Kill(float) can add further timers; whichever expires first removes the object.
 */
using UnityEngine;

public class ParticleDestroy : MonoBehaviour {

    ///<summary>生存時間(秒単位)</summary>
    public float killTime = 1f;

    ///<summary>生存時間Kill() 自動的に呼び出し</summary>
    public void Start()
    {
        Destroy(this.gameObject, killTime);
    }

    ///<summary>指定したパーティクルの長さを生存時間にする(何度も使用可)</summary>
    public void Set ()
    {
		// Uses the ParticleSystem's duration as the delay, so this object needs a ParticleSystem
		// component.
		Invoke ("Kill",GetComponent<ParticleSystem> ().duration);
    }

    public void Set(float time)
    {
        Invoke("Kill", time);
    }

    ///<summary>オブジェクト削除</summary>
    void Kill() {
        Destroy(this.gameObject);
    }

    ///<summary>指定時間後に削除する(小数点可)</summary>
    public void Kill(float t) {
        Destroy(this.gameObject,t);
    }
}
