/*
 * Shows the countdown of a HeartSendLimitCountDown found in FriendRankingPanel's RankingContent
 * under the slot named like this object's parent, and re-enables the sibling HeartButton at zero.
 * It keeps no clock of its own: each frame it copies the source's limitTime and subtracts the time
 * since the source was last disabled.
 */
using UnityEngine;

public class HeartSendLimitCountDownManiac : MonoBehaviour {

    // インスペクタ管理オブジェクト
    // シーン値を保持などしてもクラスのインスタンスが削除されるとだめであるため、prefabと一時保持させたいオブジェクトを保持させる
    [SerializeField]
    GameObject FriendRankingPanel;

    public float limitTime;

    private HeartSendLimitCountDown copyObj; // 参照元のカウントダウン
    /// <summary>
    /// The parent's name must match a RankingContent child with a LimitPanel carrying the
    /// component, or a lookup returns null and Start throws.
    /// </summary>
    void Start(){

        // FriendRankingPanel内に配置している、同じUI群FriendRankingSlotの友達IDが押下された友達IDと同じになっているオブジェクトから送信期限を取得する
        copyObj = FriendRankingPanel.transform.FindChild( "RankingContent" ).transform.FindChild( this.transform.parent.name ).gameObject.transform.FindChild( "LimitPanel" ).GetComponent<HeartSendLimitCountDown>();
    }
    
    // HeartSendLimitCountDown とほぼ同じ処理だが、親を一度取ったり座標の関係等があるため、やむを得ず分岐させて処理を記述する

    void Update(){

        // 送信制限からボタン所得を取る
        limitTime = copyObj.limitTime;

        // 参照元が非表示になってからの経過時間を減算する
        System.TimeSpan span = System.DateTime.Now - copyObj.timeDisable;
        // The source stops counting while disabled, so that time is taken off here. Example:
        // source at 600 s, disabled 120 s ago, shows 480 s.
        limitTime -= (float)span.TotalSeconds;

        if (limitTime > 0) {
            int hour = (int)(limitTime / 60 / 60);
            int min = (int)((limitTime - hour * 60*60) / 60);
            int sec = (int)((limitTime - hour * 60*60) % 60);
            
            this.transform.FindChild("LimitTime").gameObject.GetComponent<UnityEngine.UI.Text>().text = hour.ToString("D2") + ":" + min.ToString("D2") + "." + sec.ToString("D2");
            
        }else{
            
            this.transform.parent.gameObject.transform.FindChild( "HeartButton" ).gameObject.transform.FindChild( "CheckButtonImage" ).gameObject.GetComponent<UnityEngine.UI.Image>().color = Color.white;
            this.transform.parent.gameObject.transform.FindChild( "HeartButton" ).GetComponent<UnityEngine.UI.Button>().interactable = true;
            this.gameObject.SetActive(false);
            
        }
    }
}
