/*
 * Drives a gift inbox screen. Start fetches the gift page from the server and decrypts its parts.
 * It refreshes the owned-unit flags and levels kept in PlayerPrefs, then builds one scroll-list
 * row per gift from six parallel lists that share an index. A row's click passes its index to
 * CheckButton, which stores it in checkNo and opens a confirmation panel; CheckYesButton then
 * claims that gift through TakeUserGift, while CheckAllButton and CheckAllYesButton claim every
 * gift at once. Result panels close by reloading the scene, so Start runs again and rebuilds
 * everything from a fresh server reply.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using MiniJSON;
using CodeStage.AntiCheat.ObscuredTypes;


public class GiftManager : MonoBehaviour
{
    /// <summary>
    /// Prefab references; Start replaces the five it instantiates with scene instances under
    /// BackPanel, while LimitOverPanelBase and ResultGetNotAllPanelBase are used as assigned.
    /// </summary>
    [SerializeField]
    GameObject CheckPanelBase;
    [SerializeField]
    GameObject CheckAllPanelBase;
    [SerializeField]
    GameObject ResultPanelBase;
    [SerializeField]
    GameObject ResultGetNotAllPanelBase;
    [SerializeField]
    GameObject LimitOverPanelBase;
    [SerializeField]
    GameObject UnitCheckPanelBase;
    [SerializeField]
    GameObject UnitResultPanelBase;
    public GameObject content;
    public GameObject buttonPrefab;
    /// <summary>
    /// Six parallel lists filled from the same JSON entries and reversed together, so index i in
    /// each describes the gift on the row named i.
    /// </summary>
    ArrayList gift_id_list;
    ArrayList gift_description_list;
    ArrayList gift_item_no_list;
    ArrayList gift_item_num_list;
    ArrayList gift_item_type_list;
    ArrayList gift_target_nickname;
    /// <summary>
    /// Index of the gift being confirmed, set by CheckButton and read by TakeUserGift when it
    /// builds the claim request and shows its result.
    /// </summary>
    int checkNo;
    /// <summary>
    /// Gift count from the server; it stays 0 when there are no gifts, which keeps CheckAllButton
    /// from opening its panel.
    /// </summary>
    int numButtons;
    /// <summary>
    /// Unit table indexed by unit number minus one; column 0 holds the display name and column 2
    /// the level cap used in the level previews.
    /// </summary>
    string[,] CsvKumaList;
    int kumaListNum;
    /// <summary>
    /// Kept as text and parsed only when a unit already at level 99 is converted to coins.
    /// </summary>
    string lv99unit_change_gold;

    // Use this for initialization
    IEnumerator Start()
    {
        GlobalParam.GetInstance().HCKNumDisplay();

        // Each panel is created once, attached under BackPanel with its local layout kept (false),
        // and hidden until a button shows it.
        CheckPanelBase = (GameObject)Instantiate(CheckPanelBase);
        CheckPanelBase.transform.SetParent(GameObject.Find("BackPanel").transform, false);
        CheckPanelBase.SetActive(false);

        CheckAllPanelBase = (GameObject)Instantiate(CheckAllPanelBase);
        CheckAllPanelBase.transform.SetParent(GameObject.Find("BackPanel").transform, false);
        CheckAllPanelBase.SetActive(false);

        ResultPanelBase = (GameObject)Instantiate(ResultPanelBase);
        ResultPanelBase.transform.SetParent(GameObject.Find("BackPanel").transform, false);
        ResultPanelBase.SetActive(false);

        UnitCheckPanelBase = (GameObject)Instantiate(UnitCheckPanelBase);
        UnitCheckPanelBase.transform.SetParent(GameObject.Find("BackPanel").transform, false);
        UnitCheckPanelBase.SetActive(false);

        UnitResultPanelBase = (GameObject)Instantiate(UnitResultPanelBase);
        UnitResultPanelBase.transform.SetParent(GameObject.Find("BackPanel").transform, false);
        UnitResultPanelBase.SetActive(false);

        // Looked up before it is hidden because GameObject.Find returns only active objects; the
        // reference is reused in the no-gift branch.
        GameObject NoGiftText = GameObject.Find("NoGiftText");
        NoGiftText.SetActive(false);

        string subUrl = "gift_page.php?" +
            "sid=" + GlobalParam.GetInstance().GetSid() +
            "&version=" + GlobalParam.GetInstance().GetAppVersion();

        var www = GlobalParam.GetInstance().AccessPhp(subUrl, null);

        yield return www;
        // On a network error or a negative status the coroutine stops, leaving no rows and
        // NoGiftText hidden.
        if (www.error != null)
        {
            yield break;
        }

        //戻り値処理
        var res_list = GlobalParam.GetInstance().ResListCheck (www);
        // Response slots used below: 0 status, 1 encrypted gift list, 2 gift count, 3 encrypted
        // reason map, 4 encrypted unit table, 5 encrypted owned units, 6 coin rate for level-99
        // conversion.
        if (int.Parse (res_list [0]) < 0) {
            yield break;
        }
        lv99unit_change_gold = res_list [6].ToString ();

        //くまリスト
        string res4 = GlobalParam.GetInstance().DecryptAES128(res_list[4]);
        IList json4 = (IList)Json.Deserialize(res4);
        CsvKumaList = GlobalParam.GetInstance().GetKumaList (json4);
        kumaListNum = json4.Count;

        //すべてのく所持持状況とレベルを未所持状態にしておく
        for (int i = 1; i <= kumaListNum; i++) {
            // Every unit number from 1 to kumaListNum is first set to unowned at level 0, so units
            // absent from the owned list do not keep values from an earlier visit.
            PlayerPrefs.SetInt ("have" + (i).ToString (), 0);
            PlayerPrefs.SetInt ("level" + (i).ToString (), 0);
        }

        //ユーザーくまリスト
        string res5 = GlobalParam.GetInstance ().DecryptAES128 (res_list [5]);
        IList unit_data_list = (IList)Json.Deserialize (res5);
        foreach (IDictionary unit_data in unit_data_list) {
            // Keys use unit_no, matching the 1-based numbers of the reset loop and of unit gift
            // item numbers.
            PlayerPrefs.SetInt ("have" + unit_data ["unit_no"].ToString (), 1);
            PlayerPrefs.SetInt ("level" + unit_data ["unit_no"].ToString (), int.Parse (unit_data ["level"].ToString ()));
        }

        string res_data = GlobalParam.GetInstance().DecryptAES128(res_list[3]);
        IDictionary GiftReason = (IDictionary)Json.Deserialize(res_data);

        string res = GlobalParam.GetInstance().DecryptAES128(res_list[1]);
        // The count in slot 2 chooses between building rows and showing NoGiftText; zero skips
        // parsing the gift list.
        if (int.Parse(res_list[2]) != 0)
        {
            IList json = (IList)Json.Deserialize(res);
            gift_id_list = new ArrayList();
            gift_description_list = new ArrayList();
            gift_item_no_list = new ArrayList();
            gift_item_num_list = new ArrayList();
            gift_item_type_list = new ArrayList();
            gift_target_nickname = new ArrayList();
            foreach (IDictionary entity in json)
            {
                gift_id_list.Add(entity["id"]);
                gift_description_list.Add(entity["description"]);
                gift_item_no_list.Add(entity["item_no"]);
                gift_item_num_list.Add(entity["item_num"]);
                gift_item_type_list.Add(entity["item_type"]);
                gift_target_nickname.Add(entity["target_nickname"]);
            }
            // All six lists are reversed together so their indices stay aligned with each other
            // and with the row names set below.
            gift_id_list.Reverse();
            gift_description_list.Reverse();
            gift_item_no_list.Reverse();
            gift_item_num_list.Reverse();
            gift_item_type_list.Reverse();
            gift_target_nickname.Reverse();

            numButtons = int.Parse(res_list[2]);

            float btnHeight = 0;

            for (int i = 0; i < numButtons; i++)
            {
                GameObject button = Instantiate(buttonPrefab) as GameObject;
                // The row's name is its list index; GiftButtonScript parses it back to an int and
                // sends it to CheckButton.
                button.name = i.ToString();
                button.transform.SetParent(content.transform);

                // Item type 2 is a unit and takes its image from the unit image path; every other
                // type loads from Gift/ by item number.
                if (gift_item_type_list[i].ToString() == "2")
                {
                    button.transform.FindChild("GiftImage").GetComponent<Image>().sprite = Resources.Load<Sprite>(Const.PATH_IMAGE_ANIMAL + gift_item_no_list[i].ToString());
                }
                else
                {
                    button.transform.FindChild("GiftImage").GetComponent<Image>().sprite = Resources.Load<Sprite>("Gift/" + gift_item_no_list[i].ToString());
                }

                string giftText = string.Empty;
                string giftDescription = string.Empty;
                giftDescription = GiftReason[gift_description_list[i].ToString()].ToString() + "\n";

                // A null nickname means no sender prefix, so only the reason text looked up in
                // GiftReason is shown.
                if (gift_target_nickname[i] != null)
                {
                    giftDescription = gift_target_nickname[i].ToString() + "さんから" + giftDescription;
                }

                string giftItemName = string.Empty;
                // Type 1 item numbers 1, 2 and 3 map to the stamina, gold and coin names; other
                // numbers leave the name empty, and a unit's name comes from column 0 of its table
                // row.
                if (gift_item_type_list[i].ToString() == "1")
                {
                    if(gift_item_no_list[i].ToString() == "1")
                    {
                        giftItemName = Const.NAME_STAMINA;
                    }
                    else if(gift_item_no_list[i].ToString() == "2")
                    {
                        giftItemName = Const.NAME_GOLD;
                    }
                    else if(gift_item_no_list[i].ToString() == "3")
                    {
                        giftItemName = Const.NAME_COIN;
                    }
                }
                else if (gift_item_type_list[i].ToString() == "2")
                {
                    giftItemName = CsvKumaList[int.Parse(gift_item_no_list[i].ToString()) - 1, 0];
                }

                // Example: reason R, no sender, type 1 number 2, count 500 gives R, a newline, the
                // gold name, ×500, then the arrival phrase.
                giftText = giftDescription + giftItemName + "×" + gift_item_num_list[i].ToString() + "が届いています";

                button.transform.FindChild("Text").GetComponent<Text>().text = giftText;

                RectTransform btnRectTrans = button.GetComponent<RectTransform>();
                // Rows stack downward by their own height: with height 120, row 0 sits at y 0 and
                // row 2 at y -240; scale is reset because SetParent kept world values.
                btnHeight = btnRectTrans.sizeDelta.y;
                btnRectTrans.localPosition = new Vector2(0, -btnHeight * i);
                btnRectTrans.localScale = new Vector3(1, 1, 1);
            }

            RectTransform contentRectTrans = content.GetComponent<RectTransform>();
            // The content height is the last row's height times the count, e.g. 120 × 5 = 600, so
            // the scroll range covers every row.
            contentRectTrans.sizeDelta = new Vector2(contentRectTrans.sizeDelta.x, btnHeight * numButtons);
        }
        else
        {
            NoGiftText.SetActive(true);
            // With no gifts the scrollbar is hidden while the empty message is shown.
            GameObject.Find("Scrollbar").SetActive(false);
        }
    }

    /// <summary>
    /// Receives a row index from GiftButtonScript via SendMessage, keeps it in checkNo for the
    /// claim, and fills either the unit confirmation panel or the item one.
    /// </summary>
    public void CheckButton(int i)
    {
        checkNo = i;

        if (gift_item_type_list[checkNo].ToString() == "2")
        {
            // Each panel is activated before its children are searched, since GameObject.Find does
            // not return inactive objects.
            UnitCheckPanelBase.SetActive(true);
            GameObject.Find("CheckPanelImage").GetComponent<Image>().sprite = Resources.Load<Sprite>("KumaList/" + gift_item_no_list[checkNo].ToString());
            GameObject.Find("CheckPanelNameText").GetComponent<Text>().text = CsvKumaList[int.Parse(gift_item_no_list[checkNo].ToString()) - 1, 0];
            // An unowned unit shows the gift count as its level; an owned one shows its current
            // level plus the count.
            if(PlayerPrefs.GetInt("have" + gift_item_no_list[checkNo].ToString()) == 0)
            {
                GameObject.Find("CheckPanelLevelText").GetComponent<Text>().text = "Lv." + gift_item_num_list[checkNo].ToString();
            }
            else
            {
                int checklevel = PlayerPrefs.GetInt("level" + gift_item_no_list[checkNo].ToString()) + int.Parse(gift_item_num_list[checkNo].ToString());

                // Example: level 95, gift 3, cap 99 shows Lv.95 → Lv.98; a gift of 6 gives 101,
                // past the cap, so the target shown is Lv.99.
                if (checklevel <= int.Parse(CsvKumaList[int.Parse(gift_item_no_list[i].ToString()) - 1,2]))
                {
                    GameObject.Find("CheckPanelLevelText").GetComponent<Text>().text = "Lv." + PlayerPrefs.GetInt("level" + gift_item_no_list[checkNo].ToString()).ToString() + " → Lv." + checklevel.ToString();
                }
                else
                {
                    GameObject.Find("CheckPanelLevelText").GetComponent<Text>().text = "Lv." + PlayerPrefs.GetInt("level" + gift_item_no_list[checkNo].ToString()).ToString() + " → Lv.99";
                }
            }
        }
        else {
            CheckPanelBase.SetActive(true);
            GameObject.Find("CheckPanelImage").GetComponent<Image>().sprite = Resources.Load<Sprite>("Gift/" + gift_item_no_list[checkNo].ToString());
        }
		// Set after either branch, so the count text is found in whichever check panel is now
		// active.
		GameObject.Find("CheckPanelText").GetComponent<Text>().text = "×" + gift_item_num_list[i].ToString();
    }

    public void CheckYesButton()
    {
        // Runs as a coroutine because the claim waits on a web request.
        StartCoroutine("TakeUserGift");
    }

    public void CheckNoButton()
    {
        // Both panels are hidden because only one of them, chosen by item type in CheckButton, is
        // open.
        CheckPanelBase.SetActive(false);
        UnitCheckPanelBase.SetActive(false);
    }

    /// <summary>
    /// Claims the gift at checkNo and shows the outcome; the unit path runs when the unit check
    /// panel is still active, which CheckButton arranges for type 2 gifts.
    /// </summary>
    IEnumerator TakeUserGift()
    {
        string subUrl = "take_user_gift.php?" +
            "sid=" + GlobalParam.GetInstance().GetSid() +
            "&version=" + GlobalParam.GetInstance().GetAppVersion() +
            "&id=" + gift_id_list[checkNo];

        var www = GlobalParam.GetInstance().AccessPhp(subUrl, null);

        yield return www;
        if (www.error != null)
        {
            yield break;
        }

        //戻り値処理
        var res_list = GlobalParam.GetInstance().ResListCheck (www);
        if (int.Parse (res_list [0]) < 0) {
            yield break;
        }


        if (UnitCheckPanelBase.activeSelf)
        {
            // Slot 1 is checked for emptiness before parsing; a unit gift answered with 3 swaps
            // the check panel for the limit-over panel and shows no result.
            if (res_list[1] != string.Empty && int.Parse(res_list[1]) == 3)
            {
                UnitCheckPanelBase.SetActive(false);
                LimitOverPanelBase.SetActive(true);
                yield break;
            }

            UnitResultPanelBase.SetActive(true);
            GameObject.Find("ResultPanelImage").GetComponent<Image>().sprite = Resources.Load<Sprite>("KumaList/" + gift_item_no_list[checkNo].ToString());
            GameObject.Find("ResultPanelNameText").GetComponent<Text>().text = CsvKumaList[int.Parse(gift_item_no_list[checkNo].ToString()) - 1, 0];
            // The have and level values are those stored by Start before this claim, since nothing
            // here updates them, so the panel shows old level to new.
            if (PlayerPrefs.GetInt("have" + gift_item_no_list[checkNo].ToString()) == 0)
            {
                GameObject.Find("ResultPanelLevelText").GetComponent<Text>().text = "Lv." + gift_item_num_list[checkNo].ToString();
                GameObject.Find("ResultPanelLevelUPText").SetActive(false);
                GameObject.Find("ResultPanelChangeText").SetActive(false);
            }
            else
            {
                int checklevel = PlayerPrefs.GetInt("level" + gift_item_no_list[checkNo].ToString()) + int.Parse(gift_item_num_list[checkNo].ToString());
                // A unit already at level 99 does not level up; its image, name and level texts
                // are hidden and the excess is reported as converted coins.
                if (PlayerPrefs.GetInt("level" + gift_item_no_list[checkNo].ToString()) != 99)
                {
                    if (checklevel <= int.Parse(CsvKumaList[int.Parse(gift_item_no_list[checkNo].ToString()) - 1, 2]))
                    {
                        GameObject.Find("ResultPanelLevelText").GetComponent<Text>().text = "Lv." + PlayerPrefs.GetInt("level" + gift_item_no_list[checkNo].ToString()).ToString() + " → Lv." + checklevel.ToString();
                    }
                    else
                    {
                        GameObject.Find("ResultPanelLevelText").GetComponent<Text>().text = "Lv." + PlayerPrefs.GetInt("level" + gift_item_no_list[checkNo].ToString()).ToString() + " → Lv.99";
                    }
                    GameObject.Find("ResultPanelLevelUPText").SetActive(true);
                    GameObject.Find("ResultPanelChangeText").SetActive(false);
                }
                else
                {
                    GameObject.Find("ResultPanelLevelText").SetActive(false);
                    GameObject.Find("ResultPanelLevelUPText").SetActive(false);
                    GameObject.Find("ResultPanelImage").SetActive(false);
                    GameObject.Find("ResultPanelNameText").SetActive(false);
                    // Coins are (current level + gift count − cap) × rate: level 99, gift 3, cap
                    // 99 and rate 100 give 3 × 100 = 300.
                    GameObject.Find("ResultPanelChangeText").GetComponent<Text>().text = ((checklevel - int.Parse(CsvKumaList[int.Parse(gift_item_no_list[checkNo].ToString()) - 1, 2])) * int.Parse(lv99unit_change_gold)).ToString() + "くまコイン\nに換金しました";
                }
            }
            GlobalParam.GetInstance().HCKNumDisplayCheckStart();
        }
        else
        {
            // For item gifts the limit code is 1 instead of 3.
            if (res_list[1] != string.Empty && int.Parse(res_list[1]) == 1)
            {
                CheckPanelBase.SetActive(false);
                LimitOverPanelBase.SetActive(true);
                yield break;
            }
            GlobalParam.GetInstance().HCKNumDisplayCheckStart();
            ResultPanelBase.SetActive(true);
        }
    }


    /// <summary>
    /// Opens the claim-all confirmation only when Start built at least one row.
    /// </summary>
    public void CheckAllButton()
    {
        if(numButtons > 0)
        {
            CheckAllPanelBase.SetActive(true);
        }
    }

    public void CheckAllYesButton()
    {
        StartCoroutine("TakeUserGiftAll");
    }

    public void CheckAllNoButton()
    {
        CheckAllPanelBase.SetActive(false);
    }

    public void LimitOverCloseButton()
    {
        LimitOverPanelBase.SetActive(false);
    }

    /// <summary>
    /// Claims every gift with all=1; slot 1 of the reply picks the outcome: 1 shows the limit-over
    /// panel, 2 the partial result panel, empty or any other code the normal result.
    /// </summary>
    IEnumerator TakeUserGiftAll()
    {
        string subUrl = "take_user_gift.php?" +
            "sid=" + GlobalParam.GetInstance().GetSid() +
            "&version=" + GlobalParam.GetInstance().GetAppVersion() +
            "&all=1";

        var www = GlobalParam.GetInstance().AccessPhp(subUrl, null);

        yield return www;
        if (www.error != null)
        {
            yield break;
        }

        //戻り値処理
        var res_list = GlobalParam.GetInstance().ResListCheck (www);
        if (int.Parse (res_list [0]) < 0) {
            yield break;
        }


        bool getAll = true;
        if (res_list[1] != string.Empty)
        {
            if (int.Parse(res_list[1]) == 1)
            {
                CheckAllPanelBase.SetActive(false);
                LimitOverPanelBase.SetActive(true);
                yield break;
            }
            if (int.Parse(res_list[1]) == 2)
            {
                getAll = false;
            }
        }

        // Reached on full and partial success, but not on the limit-over path.
        GlobalParam.GetInstance().HCKNumDisplayCheckStart();

        if (!getAll)
        {
            CheckAllPanelBase.SetActive(false);
            ResultGetNotAllPanelBase.SetActive(true);
        }
        else
        {
            ResultPanelBase.SetActive(true);
        }
    }

    public void ResultCloseButton()
    {
        // Reloading the Gift scene reruns Start, which refetches the gift list and owned units and
        // rebuilds the rows and stored unit data.
        Application.LoadLevel("Gift");
    }
}
