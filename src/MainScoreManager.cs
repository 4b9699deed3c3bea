/*
 * Tracks score and coin as animals are set into boxes, and animates the totals. Each gain updates
 * score or coin at once and queues an eight-int record; Update plays one record at a time,
 * tweening the displayed number and floating a "+n" text. SetBoxPrepare collects animals, and
 * SetBoxExec sets them into boxes, starts fever when more than one arrives together and applies
 * their active bonuses as a batch. SetBox fills the current MainBox and opens a new one when it is
 * full. GetListBoxBonus builds the roulette data and extra gains for full boxes.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class MainScoreManager : MonoBehaviour {

	#region Public
	public Text textScore;

	public Text textCoin;

	[NonSerialized]
	public int score;

	[NonSerialized]
	public int coin;

	[NonSerialized]
	public List<MainBox> listBox = new List<MainBox>();

	/// <summary>
	/// Each record is {score gain, score before, score after, score flag, coin gain, coin before,
	/// coin after, coin flag}. A zero gain skips that half, and flag 1 marks a gain not coming
	/// straight from an animal.
	/// </summary>
	[NonSerialized]
	public List<int[]> listCountUpEffect = new List<int[]>();
	#endregion Public

	#region Serialized
	[SerializeField]
	private GameObject objTextAddScore;

	[SerializeField]
	private GameObject objTextAddCoin;

	[SerializeField]
	private GameObject objPanelBox;

	[SerializeField]
	private GameObject objBox;

	[SerializeField]
	private GameObject objActiveBonus;

	[SerializeField]
	private Transform transIconContainer;

	[SerializeField]
	private Transform transActiveBonusContainer;

	[SerializeField]
	private float feverMul = 2;

	[SerializeField]
	private float boxBonusMul = 2;

	[SerializeField]
	private float scoreUpDuration = 0.5f;

	[SerializeField]
	private int maxAddTimeByActiveBonus = 30;
	#endregion Serialized

	private MainManager manager;
	private float delay;
	private int idxListBox;
	private int addedTimeByActiveBonus;
	private List<MainAnimal> listSetAnimal = new List<MainAnimal> ();
	/// <summary>
	/// Per-type sum of active bonus values for the current batch; emptied at the end of SetBoxExec.
	/// </summary>
	private Dictionary<ACTIVE_BONUS_TYPE, int> dicStackActiveBonus = new Dictionary<ACTIVE_BONUS_TYPE, int> ();
	private int totalDoneNum;

	void Start () {
		this.manager = GetComponent<MainManager> ();
		AddBox ();
	}
	
	void Update () {
		if (this.listCountUpEffect.Count > 0) {
			delay -= Time.deltaTime;
			// The first record plays as soon as delay reaches zero. Later ones wait
			// scoreUpDuration plus 0.1 seconds, so each count-up finishes before the next starts.
			if (delay <= 0) {
				if (this.listCountUpEffect[0][0] != 0) {
					// iTween interpolates from the old total to the new one and calls
					// OnUpdateScore at each step.
					iTween.ValueTo (this.gameObject, iTween.Hash ("from", this.listCountUpEffect [0][1], "to", this.listCountUpEffect [0][2], "time", this.scoreUpDuration, "onupdate", "OnUpdateScore"));
					GameObject obj = Instantiate (objTextAddScore) as GameObject;
					obj.transform.SetParent (objTextAddScore.transform.parent, false);
					Text text = obj.GetComponent<Text> ();
					text.text = "+" + this.listCountUpEffect [0][0].ToString ();
					if (this.listCountUpEffect [0][3] == 1) {
						text.color = Color.green;
					}
					// OnStartTween enables the copied text when its rise starts.
					iTween.MoveTo (obj, iTween.Hash ("y", 10f, "time", scoreUpDuration, "islocal", true, "onstarttarget", this.gameObject, "onstartparams", text, "onstart", "OnStartTween", "easetype", iTween.EaseType.linear));
				}
				if (this.listCountUpEffect[0][4] != 0) {
					iTween.ValueTo (this.gameObject, iTween.Hash ("from", this.listCountUpEffect [0][5], "to", this.listCountUpEffect [0][6], "time", this.scoreUpDuration, "onupdate", "OnUpdateCoin"));
					GameObject obj = Instantiate (objTextAddCoin) as GameObject;
					obj.transform.SetParent (objTextAddCoin.transform.parent, false);
					Text text = obj.GetComponent<Text> ();
					text.text = "+" + this.listCountUpEffect [0][4].ToString ();
					if (this.listCountUpEffect [0][7] == 1) {
						text.color = Color.green;
					}
					iTween.MoveTo (obj, iTween.Hash ("y", 10f, "time", scoreUpDuration, "islocal", true, "onstarttarget", this.gameObject, "onstartparams", text, "onstart", "OnStartTween", "easetype", iTween.EaseType.linear));
				}
				// Removing the head makes the next record index 0.
				this.listCountUpEffect.RemoveAt(0);
				if (this.listCountUpEffect.Count > 0) {
					delay = scoreUpDuration + 0.1f;
				} else {
					delay = 0f;
				}
			}
		}
	}

	public void AddScore(MainAnimal _animal){
		int addScore = 0;
		int addCoin = 0;

		int sourceScore = this.score;
		int sourceCoin = this.coin;

		// フィーバー中かどうかで加算値を変える
		if(_animal.isFever){
			// Fever multiplies the base and truncates: base 15 with feverMul 1.5 gives 22.
			addScore += (int)(_animal.baseScore * this.feverMul);
		}else{
			addScore += _animal.baseScore;
		}

		addCoin += _animal.baseCoin;

		// Every scored animal is also recorded in the result data.
		manager.resultData.listGetAnimal.Add (_animal);

		this.score += addScore;
		this.coin += addCoin;

		// The total changes immediately; only the display lags behind through the queue.
		int[] countUpData = new int[]{ addScore, sourceScore, this.score, 0, addCoin, sourceCoin, this.coin, 0 };
		this.listCountUpEffect.Add (countUpData);
	}

	private void OnUpdateScore(int _val){
		// "#,0" groups thousands, so 12345 shows as 12,345.
		textScore.text = _val.ToString ("#,0");
	}

	private void OnUpdateCoin(int _val){
		textCoin.text = _val.ToString ("#,0");
	}

	private void OnStartTween(Text _text){
		_text.enabled = true;
		// The half second matches the default scoreUpDuration, but the text is destroyed after it
		// whatever that setting is.
		Destroy (_text.gameObject, 0.5f);
	}

	// キューブで加算されたキューブ以外の加算値
	public void AddScore(int _addScore){
		int sourceScore = this.score;
		this.score += _addScore;
		// Flag 1 turns this popup green.
		int[] countUpData = new int[]{ _addScore, sourceScore, this.score, 1, 0, 0, 0, 0 };
		this.listCountUpEffect.Add (countUpData);
	}

	// キューブで加算されたコイン以外の加算値
	public void AddCoin(int _addCoin){
		int sourceCoin = this.coin;
		this.coin += _addCoin;
		int[] countUpData = new int[]{ 0, 0, 0, 0, _addCoin, sourceCoin, this.coin, 1 };
		this.listCountUpEffect.Add (countUpData);
	}

	/**
	 * 2匹以上でなるためにセット予告
	 */ 
	public void SetBoxPrepare(MainAnimal _animal){
		this.listSetAnimal.Add (_animal);
	}

	/**
	 * BOXにセットして、同時セットだったらフィーバー
	 */ 
	public void SetBoxExec(bool _fromSkill = false){
		int count = listSetAnimal.Count;
		if (count > 1) {
			if (!_fromSkill) {
				// Fever is sized by how many animals landed together; sets that come from a skill
				// skip it.
				manager.SetFever (count);
			}
			foreach (MainAnimal animal in listSetAnimal) {
				SetBox (animal);
				if (this.dicStackActiveBonus.ContainsKey (animal.activeBonusType)) {
					this.dicStackActiveBonus [animal.activeBonusType] += animal.activeBonusVal;
				} else {
					this.dicStackActiveBonus.Add (animal.activeBonusType, animal.activeBonusVal);
				}
			}
		} else {
			// At least one animal must have been prepared, or index 0 fails. The Add below works
			// because the dictionary is cleared after every batch.
			SetBox (listSetAnimal [0]);
			this.dicStackActiveBonus.Add (listSetAnimal [0].activeBonusType, listSetAnimal [0].activeBonusVal);
		}

		// まとめてアクティブボーナス処理
		foreach (KeyValuePair<ACTIVE_BONUS_TYPE, int> pair in this.dicStackActiveBonus) {
			ACTIVE_BONUS_TYPE type = pair.Key;
			int val = pair.Value;
			int effectVal = 0;

			// Once the time cap is reached, a time bonus is granted as a score bonus, with the
			// same value read as a percent.
			if (type == ACTIVE_BONUS_TYPE.TIME && this.addedTimeByActiveBonus >= this.maxAddTimeByActiveBonus) {
				type = ACTIVE_BONUS_TYPE.SCORE;
			}

			switch(type){
				case ACTIVE_BONUS_TYPE.TIME :
					// タイムは○秒まで
					if (this.addedTimeByActiveBonus + val > this.maxAddTimeByActiveBonus) {
						// Clamps to the cap: with a max of 30 and 25 already added, a bonus of 10
						// becomes 5 and the total reaches 30.
						val = this.maxAddTimeByActiveBonus - this.addedTimeByActiveBonus;
					}
					// 加算
					manager.AddTime (val, false);
					effectVal = val;
					this.addedTimeByActiveBonus += val;
				break;
				case ACTIVE_BONUS_TYPE.SCORE :
					// A percent of the current score, rounded up and at least 1: score 250 with
					// val 3 gives ceil(7.5) = 8. Nothing is added to score here; the amount goes
					// to MainActiveBonus.Set, and waitActiveBonus counts it.
					int addScore = Mathf.CeilToInt (this.score * val / 100f);
					if (addScore < 1) {
						addScore = 1;
					}
					effectVal = addScore;
					MainStatics.waitActiveBonus += 1;
				break;
				case ACTIVE_BONUS_TYPE.COIN :
					int addCoin = Mathf.CeilToInt (this.coin * val / 100f);
					if (addCoin < 1) {
						addCoin = 1;
					}
					effectVal = addCoin;
					MainStatics.waitActiveBonus += 1;
				break;
			}

			// エフェクト
			GameObject obj = Instantiate(this.objActiveBonus) as GameObject;
			obj.transform.SetParent (this.transActiveBonusContainer, false);
			// The effect receives the possibly converted type, the stated value and the amount
			// actually applied.
			obj.GetComponent<MainActiveBonus> ().Set (type, val, effectVal);
		}
		this.dicStackActiveBonus.Clear ();
		listSetAnimal.Clear();
	}

	/**
	 * BOXにセット
	 */
	public void SetBox(MainAnimal _animal){
		if (MainStatics.isFever) {
			// Marking the animal before AddScore makes the fever multiplier apply to it.
			_animal.isFever = true;
		}
		// animalをリストに記憶してスコア加算
		AddScore (_animal);
		// box記憶
		listBox[idxListBox].SetAnimal(_animal);
		// 1ページにつきmax数なら次のboxを作る
		if (listBox [idxListBox].listAnimal.Count >= MainStatics.boxInLimit) {
			AddBox ();
		}
	}

	private void AddBox(){
		GameObject obj = Instantiate (objBox) as GameObject;
		obj.transform.SetParent (transIconContainer, false);
		MainBox box = obj.GetComponent<MainBox> ();
		bool canGetBonus = true;
		// Boxes past boxAddLimit are still created but cannot earn the box bonus: with a limit of
		// 3, the fourth box onward is initialised with false.
		if (this.listBox.Count >= MainStatics.boxAddLimit) {
			canGetBonus = false;
		}
		box.Init (canGetBonus);
		listBox.Add (box);
		// Points at the newest box, the only one SetBox fills.
		idxListBox = listBox.Count - 1;
	}

	/// <summary>
	/// Input for one roulette spin. listAnimal is the box's own list, choicedIdx the landing index,
	/// animal the picked one, numDone its count across all boxes, and bonusScore and bonusCoin the
	/// extra it earns.
	/// </summary>
	public class DataBoxBonus{
		public List<MainAnimal> listAnimal = new List<MainAnimal>();
		public MainAnimal animal;
		public int numDone;
		public int bonusScore;
		public int bonusCoin;
		public int choicedIdx;
	}

	/**
	 * ボックスボーナス対象になるキューブのNoのリスト
	 */
	public List<MainScoreManager.DataBoxBonus> GetListBoxBonus(ref int _bonusScore, ref int _bonusCoin){
		// まずは評価対象のアニマルを決める
		List<MainScoreManager.DataBoxBonus> listRlt = new List<MainScoreManager.DataBoxBonus> ();
		foreach (MainBox box in listBox) {
			// Only full boxes qualify.
			if (box.listAnimal.Count >= MainStatics.boxInLimit) {
				MainScoreManager.DataBoxBonus dataBoxBonus = new MainScoreManager.DataBoxBonus ();
				// Random.Range with ints excludes the upper bound, so any slot of the box can be
				// picked.
				int idxWhiteList = UnityEngine.Random.Range (0, box.listAnimal.Count);
				dataBoxBonus.animal = box.listAnimal [idxWhiteList];
				dataBoxBonus.choicedIdx = idxWhiteList;
				dataBoxBonus.listAnimal = box.listAnimal;
				int addScore = 0;
				int addCoin = 0;
				foreach (MainBox searchBox in listBox) {
					foreach (MainAnimal animal in searchBox.listAnimal) {
						// Matches by animal number across every box, including this one, so
						// numDone is at least 1.
						if (dataBoxBonus.animal.no == animal.no) {
							dataBoxBonus.numDone++;
						}
					}
				}
				// Extra beyond the normal gain: numDone 3, baseScore 40 and boxBonusMul 2 give
				// ceil(3 × 40 × 1) = 120.
				addScore += Mathf.CeilToInt (dataBoxBonus.numDone * dataBoxBonus.animal.baseScore * (boxBonusMul - 1));
				addCoin += Mathf.CeilToInt (dataBoxBonus.numDone * dataBoxBonus.animal.baseCoin * (boxBonusMul - 1));
				// Adds onto the caller's values rather than replacing them.
				_bonusScore += addScore;
				_bonusCoin += addCoin;
				dataBoxBonus.bonusScore = addScore;
				dataBoxBonus.bonusCoin = addCoin;
				listRlt.Add (dataBoxBonus);
				// Stops after boxAddLimit qualifying boxes.
				if (listRlt.Count >= MainStatics.boxAddLimit) {
					break;
				}
			}
		}
		return listRlt;
	}
}
