/*
 * Counts a remaining time in seconds down on screen as H:MM.SS and at zero re-enables the sibling
 * HeartButton and hides itself. Time passed while the app is paused or the object is disabled is
 * subtracted on resume or re-enable, because Update does not run then. timeDisable is public so
 * HeartSendLimitCountDownManiac can apply the same correction.
 */
using UnityEngine;

public class HeartSendLimitCountDown : MonoBehaviour {

    // 時間保持用
    public float limitTime;

    // アプリが落ちた時間を保持
    private System.DateTime timeBackground = System.DateTime.Now;

    // ディセーブル生成時の時間
    public System.DateTime timeDisable;

    // ディセーブル通過フラグ
    public bool disableFlag = false;

    // Update is called once per frame
    void Update () {

        if (limitTime > 0) {
            limitTime -= Time.deltaTime;

            // Example: 3725.4 s gives hour 1, min 2, sec 5, shown 01:02.05.
            int hour = (int)(limitTime / 60 / 60);
            int min = (int)((limitTime - hour * 60*60) / 60);
            int sec = (int)((limitTime - hour * 60*60) % 60);

            this.transform.FindChild("LimitTime").gameObject.GetComponent<UnityEngine.UI.Text>().text = hour.ToString("D2") + ":" + min.ToString("D2") + "." + sec.ToString("D2");

        }else{

            // Deactivating itself stops Update, so this branch runs once.
            this.transform.parent.gameObject.transform.FindChild( "HeartButton" ).gameObject.transform.FindChild( "CheckButtonImage" ).gameObject.GetComponent<UnityEngine.UI.Image>().color = Color.white;
            this.transform.parent.gameObject.transform.FindChild( "HeartButton" ).GetComponent<UnityEngine.UI.Button>().interactable = true;
            this.gameObject.SetActive(false);

        }
    }

    void OnApplicationPause( bool pauseStatus ){

        // バックグラウンドへ移行したときの時間を取る
        if( pauseStatus ){
            timeBackground = System.DateTime.Now;

        // フォアグランドに移行したときに減算する
        }else{
            System.TimeSpan span = System.DateTime.Now - timeBackground;

            limitTime -= (float)span.TotalSeconds;
        }       
    }

    void OnDisable(){
        disableFlag = true;
        timeDisable = System.DateTime.Now;
    }
    void OnEnable(){

        // Skips the correction on the first enable, before any OnDisable has set timeDisable.
        if (disableFlag) {
            System.TimeSpan span = System.DateTime.Now - timeDisable;

            limitTime -= (float)span.TotalSeconds;
        }
    }
}
