using UnityEngine;
using UnityEngine.UI;

public class HCKPanelManager : MonoBehaviour {

    // Use this for initialization
    void Start () {
        // Syncs the counts from the server once; Update then redraws them every frame.
        GlobalParam.GetInstance().HCKNumDisplayCheckStart();

    }
    
    // Update is called once per frame
    void Update () {
        GlobalParam.GetInstance().HCKNumDisplay();
    }

    // くま缶追加画面へ遷移（スワイプ不可によるクリック操作の処理は呼び出し先で行う）
    public void ClickKumakanBuy(){
        GlobalParam.GetInstance().ClickKumakanBuy();
    }

}    
