/*
 * Keeps the score and coin totals, fills boxes with animals, applies the active bonuses, and
 * queues the count-up effects. Each change adds an 8-int entry to listCountUpEffect: [score added,
 * score before, score after, score green flag, coin added, coin before, coin after, coin green
 * flag]. Update plays one entry at a time, tweening the text from before to after and spawning a
 * rising "+n" label. Placing animals takes two steps: SetBoxPrepare collects them and SetBoxExec
 * places each through SetBox, merges their bonuses by type and then applies them. GetListBoxBonus
 * computes the end bonuses for full boxes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Tutorial_2
{
	// スコアの処理
	public class MainScoreManager : MonoBehaviour
	{
		#region instance
		// スコアテキスト
		public Text textScore;
		// コインテキスト
		public Text textCoin;
		// スコア加算演出テキストのプレファブ（スコアが増加する）
		[SerializeField]
		private GameObject objTextAddScore;
		// コイン加算演出テキストのプレファブ（コインが増加する）
		[SerializeField]
		private GameObject objTextAddCoin;
		// 箱オブジェクトを重ねるパネル
		[SerializeField]
		private GameObject objPanelBox;
		// 箱オブジェクトのプレファブ
		[SerializeField]
		private GameObject objBox;
		// 発動ボーナスのプレファブ
		[SerializeField]
		private GameObject objActiveBonus;
		// 箱オブジェクトのコンテナのTransform
		[SerializeField]
		private Transform transIconContainer;
		// 発動ボーナスオブジェクトのコンテナのTransform
		[SerializeField]
		private Transform transActiveBonusContainer;
		// フィーバー時のスコア増加倍率
		[SerializeField]
		private float feverMul = 2.0f;
		// ボックスボーナスのスコア増加倍率
		[SerializeField]
		private float boxBonusMul = 2.0f;
		// スコア加算演出の切り替わる時間
		[SerializeField]
		private float scoreUpDuration = 0.5f;
		// 発動ボーナスで加算される時間の上限
		[SerializeField]
		private int maxAddTimeByActiveBonus = 30;
		#endregion

		#region project
		// スコア
		[System.NonSerialized]
		public int score = 0;
		// コイン
		[System.NonSerialized]
		public int coin = 0;
		// ボックスオブジェクトのリスト
		[System.NonSerialized]
		public List<MainBox> listBox = new List<MainBox> ();
		// スコア増加演出の処理用のリスト
		[System.NonSerialized]
		public List<int[]> listCountUpEffect = new List<int[]> ();
		// セットアニマルのデータ
		private List<MainAnimal> listSetAnimal = new List<MainAnimal> ();
		// 発動ボーナスのスタックディクショナリー
		private Dictionary<ACTIVE_BONUS_TYPE,int> dicStackActiveBonus = new Dictionary<ACTIVE_BONUS_TYPE, int> ();
		/// <summary>
		/// This is taken from the same GameObject in Start and is used for fever and for adding
		/// time.
		/// </summary>
		private MainManager manager;
		/// <summary>
		/// Seconds until the next queued effect may play. It counts down in scaled time, so a pause
		/// holds the queue.
		/// </summary>
		private float delay;
		// 現在のボックスのインデックス
		private int idxListBox;
		// 発動ボーナスで加算されている時間
		private int addedTimeByActiveBonus;
		// ボックスボーナスで達成されたアニマルの種類数の合計
		private int totalDoneNum;
		#endregion

		#region method

		/// <summary>
		/// The first box is created here, so SetBox has listBox[0] to fill from the start.
		/// </summary>
		void Start ()
		{
			manager = GetComponent<MainManager> ();

			AddBox ();
		}

		void Update ()
		{
			// 演出リストが0より大きい時
			if (listCountUpEffect.Count > 0) {
				delay -= Time.deltaTime;
				if (delay <= 0) {
					// スコアが変動した時
					if (listCountUpEffect [0] [0] != 0) {
						// 目標スコアへ増加して表示
						iTween.ValueTo (gameObject, iTween.Hash ("from", listCountUpEffect [0] [1], "to", listCountUpEffect [0] [2], "time", scoreUpDuration, "onupdate", "OnUpdateScore"));
						// 加算演出のテキストを作成して表示
						GameObject gameobject = Instantiate (objTextAddScore);
						// The clone goes under the template's own parent with its local layout
						// kept, so it appears where the template sits.
						gameobject.transform.SetParent (objTextAddScore.transform.parent, false);
						Text text = gameobject.GetComponent<Text> ();
						text.text = "+" + listCountUpEffect [0] [0].ToString ();
						// フィーバー時は色を変える
						if (listCountUpEffect [0] [3] == 1) {
							// Flag 1 comes only from AddScore(int) and AddCoin(int). Entries from
							// AddScore(MainAnimal) always carry 0.
							text.color = Color.green;
						}
						// 暫くしたら削除
						iTween.MoveTo (gameobject, iTween.Hash ("y", 10f, "time", scoreUpDuration, "islocal", true, 
							"onstarttarget", gameObject, "onstartparams", text, "onstart", "OnStartTween", "easetype", iTween.EaseType.linear));
					}
					// コインが変動した時
					if (listCountUpEffect [0] [4] != 0) {
						// 目標コインへ増加して表示
						iTween.ValueTo (gameObject, iTween.Hash ("from", listCountUpEffect [0] [5], "to", listCountUpEffect [0] [6], "time", scoreUpDuration, "onupdate", "OnUpdateCoin"));
						// Same handling as the score label above, using the coin half of the
						// entry.
						GameObject gameobject = Instantiate (objTextAddCoin);
						gameobject.transform.SetParent (objTextAddCoin.transform.parent, false);
						Text text = gameobject.GetComponent<Text> ();
						text.text = "+" + listCountUpEffect [0] [4].ToString ();
						// フィーバー中は色を変える
						if (listCountUpEffect [0] [7] == 1) {
							text.color = Color.green;
						}
						// 暫くしたら削除
						iTween.MoveTo (gameobject, iTween.Hash ("y", 10f, "time", scoreUpDuration, "islocal", true, 
							"onstarttarget", gameObject, "onstartparams", text, "onstart", "OnStartTween", "easetype", iTween.EaseType.linear));
					}
					// 終了したものをリストから削除
					listCountUpEffect.RemoveAt (0);
					// リストが0以上ならdelayを設定
					if (listCountUpEffect.Count > 0) {
						// The next entry waits for the current tween plus a small gap: 0.5 + 0.1 =
						// 0.6 s with the defaults.
						delay = scoreUpDuration + 0.1f;
					} else {
						delay = 0;
					}
				}
			}
		}

		// スコアを加算
		public void AddScore (MainAnimal _animal)
		{         
			int _addScore = 0;
			int _addCoin = 0;
			// 加算前のスコアとコイン
			int beforeScore = score;
			int beforeCoin = coin;
			if (_animal.isFever) {
				// Fever multiplies the score and truncates: with baseScore 15, a multiplier of 2
				// gives 30 and 1.5 gives 22. Coins are never multiplied.
				_addScore += (int)(_animal.baseScore * feverMul);
			} else {
				_addScore += _animal.baseScore;
			}
			_addCoin += _animal.baseCoin;
			score += _addScore;
			coin += _addCoin;
			// 加算関連の数値整理
			int[] countUpData = new int[]{ _addScore, beforeScore, score, 0, _addCoin, beforeCoin, coin, 0 };
			listCountUpEffect.Add (countUpData);
		}

		// スコア増加をテキストに反映して画面表示
		private void OnUpdateScore (int _val)
		{			
			textScore.text = _val.ToString ("#,0");
		}

		// コイン増加をテキストに反映して画面表示
		private void OnUpdateCoin (int _val)
		{			
			textCoin.text = _val.ToString ("#,0");
		}

		// スコア加算演出のテキストを表示
		private void OnStartTween (Text _text)
		{
			_text.enabled = true;
			// The label is destroyed a fixed 0.5 s after its tween starts, whatever
			// scoreUpDuration is set to.
			Destroy (_text.gameObject, 0.5f);
		}

		// スコアを加算
		public void AddScore (int _addScore)
		{			
			int beforeScore = score;
			score += _addScore;
			// 加算関連の数値整理
			int[] countUpData = new int[]{ _addScore, beforeScore, score, 1, 0, 0, 0, 0 };
			listCountUpEffect.Add (countUpData);
		}

		// コインを加算
		public void AddCoin (int _addCoin)
		{		
			int beforeCoin = coin;
			coin += _addCoin;
			// 加算関連の数値整理
			int[] countUpData = new int[]{ 0, 0, 0, 0, _addCoin, beforeCoin, coin, 1 };
			listCountUpEffect.Add (countUpData);
		}

		// セットするアニマルを準備
		public void SetBoxPrepare (MainAnimal _animal)
		{			
			// Animals wait here until SetBoxExec places them all together.
			listSetAnimal.Add (_animal);
		}

		// セットするのを実行
		public void SetBoxExec (bool _fromSkill=false)
		{			
			// At least one animal must be prepared first. With an empty list, listSetAnimal[0]
			// throws.
			int listSetAnimalCount = listSetAnimal.Count;
			if (listSetAnimalCount > 1) {
				// 2つ以上ならフィーバー状態へ
                if (!_fromSkill) {
                    // Placing two or more at once starts fever with that count, unless the call
                    // came from a skill.
                    manager.SetFever(listSetAnimalCount);
                }
				foreach (var animal in listSetAnimal) {
					SetBox (animal);
					// Bonuses of the same type are added together. For example, TIME 5 and TIME 3
					// become one TIME bonus of 8.
					if (dicStackActiveBonus.ContainsKey (animal.activeBonusType)) {
						// スタックに同種のボーナスが積まれていたら足す
						dicStackActiveBonus [animal.activeBonusType] += animal.activeBonusVal;
					} else {
						// 違ったら足していく
						dicStackActiveBonus.Add (animal.activeBonusType, animal.activeBonusVal);
					}
				}
			} else {
				// 1つならボーナスをスタックして追加
				SetBox (listSetAnimal [0]);
				// The dictionary is cleared at the end of every call, so this Add starts from an
				// empty dictionary.
				dicStackActiveBonus.Add (listSetAnimal [0].activeBonusType, listSetAnimal [0].activeBonusVal);
			}

			foreach (var pair in dicStackActiveBonus) {
				var type = pair.Key;
				var val = pair.Value;
				int addedTime = 0;
				// Once the time cap is reached, a TIME bonus is handled as a SCORE bonus, with its
				// value read as a percentage.
				if ( type== ACTIVE_BONUS_TYPE.TIME && addedTimeByActiveBonus >= maxAddTimeByActiveBonus) {
					type = ACTIVE_BONUS_TYPE.SCORE;
				}
				switch (type) {
				case ACTIVE_BONUS_TYPE.TIME:
					// The added time is capped. With a cap of 30, 25 already added and val 10,
					// only 5 is added.
					if (addedTimeByActiveBonus + val > maxAddTimeByActiveBonus) {
						val = maxAddTimeByActiveBonus - addedTimeByActiveBonus;
					}
					manager.AddTime (val);
					addedTime = val;
					addedTimeByActiveBonus += val;
					break;
				case ACTIVE_BONUS_TYPE.SCORE:
					// The bonus is a percentage of the current score, rounded up with a minimum of
					// 1. For example, 1234 at 10% gives 124. The score is not changed here. The
					// amount only goes to the bonus display, and waitActiveBonus counts it as
					// pending.
					int getedScore = Mathf.CeilToInt (score * val / 100f);
					if (getedScore < 1) {
						getedScore = 1;
					}					
					addedTime = getedScore;
					MainStatics.waitActiveBonus++;
					break;
				case ACTIVE_BONUS_TYPE.COIN:
					// Same rule as for score, applied to the current coin total.
					int getedCoin = Mathf.CeilToInt (coin * val / 100f);
					if (getedCoin < 1) {
						getedCoin = 1;
					}					
					addedTime = getedCoin;
					MainStatics.waitActiveBonus++;
					break;
				}

				// 発動したボーナスを表示
				GameObject obj = Instantiate (objActiveBonus);
				obj.transform.SetParent (transActiveBonusContainer, false);
				// Each bonus type shows its own display, using the converted type when TIME became
				// SCORE.
				obj.GetComponent<MainActiveBonus> ().Set (type, val, addedTime);
			}
			dicStackActiveBonus.Clear ();
			// Both collections are emptied, so the next batch starts clean.
			listSetAnimal.Clear ();
		}

		// セットする
		public void SetBox (MainAnimal _animal)
		{			
			if (MainStatics.isFever) {
				// This marks the animal object itself, so the fever score multiplier in AddScore
				// applies to it.
				_animal.isFever = true;
			}

			AddScore (_animal);
			listBox [idxListBox].SetAnimal (_animal);
			// When the current box reaches boxInLimit, a new box is opened, and later animals go
			// into it.
			if (listBox [idxListBox].listAnimal.Count >= MainStatics.boxInLimit) {
				AddBox ();
			} 
		}

		// ボックスを追加
		private void AddBox ()
		{		
			GameObject gameobject = Instantiate (objBox);
			gameobject.transform.SetParent (transIconContainer, false);
			MainBox dataBox = gameobject.GetComponent<MainBox> ();
			bool isArrow = true;
			// The arrow flag is taken from the count before adding. With boxAddLimit 3, the first
			// three boxes get true and later boxes get false. Boxes are still added beyond the
			// limit.
			if (listBox.Count >= MainStatics.boxAddLimit) {
				isArrow = false;
			}
			dataBox.Init (isArrow);
			listBox.Add (dataBox);
			// The newest box is always the one being filled.
			idxListBox = listBox.Count - 1;
		}

		// ボックスボーナスのデータを取得
		public List<DataBoxBonus> GetListBoxBonus (ref int _bonusScore, ref int _bonusCoin)
		{		
			// For each full box, one of its animals is picked at random, and every animal with the
			// same no in all boxes counts toward the bonus. Each match is worth (int)(base *
			// boxBonusMul) - base. For example, base 15 at ×2 gives 15, so three matches give 45.
			// The ref totals are added to, not reset.
			List<DataBoxBonus> listBoxBonus = new List<DataBoxBonus> ();
			foreach (var dataBox in listBox) {
				// 箱が満タンじゃなかったら対象外
				if(dataBox.listAnimal.Count < MainStatics.boxInLimit){
					continue;
				}
                DataBoxBonus dataBoxBonus = new DataBoxBonus ();
				// The int overload of Random.Range excludes its upper bound, so randIdx is always
				// a valid index into the box.
				int randIdx = UnityEngine.Random.Range(0,dataBox.listAnimal.Count);
				dataBoxBonus.animal = dataBox.listAnimal[randIdx];
				dataBoxBonus.choicedIdx = randIdx;
				// The box's own list object is shared, so the roulette cycles through the box's
				// real contents and lands on choicedIdx.
				dataBoxBonus.listAnimal = dataBox.listAnimal;
				int bonusScore = 0;
				int bonusCoin = 0;
                foreach (var box in listBox) {
                    foreach (var animal in box.listAnimal) {
						if (dataBoxBonus.animal.no == animal.no) {
							// The count includes the chosen animal itself.
							dataBoxBonus.numDone++;
							bonusScore += ((int)(animal.baseScore * boxBonusMul) - animal.baseScore);
							bonusCoin += ((int)(animal.baseCoin * boxBonusMul) - animal.baseCoin);
						}
					}
				}
				_bonusScore = _bonusScore + bonusScore;
				_bonusCoin = _bonusCoin + bonusCoin;
				dataBoxBonus.bonusScore = bonusScore;
				dataBoxBonus.bonusCoin = bonusCoin;
				listBoxBonus.Add (dataBoxBonus);
				// The results stop at boxAddLimit entries, even if more boxes are full.
				if (listBoxBonus.Count >= MainStatics.boxAddLimit) {
					break;
				}
			}
			return listBoxBonus;
		}

		// ボックスのボーナス処理用のデータ
		public class DataBoxBonus
		{
			// 選ばれたアニマル
			public MainAnimal animal;
			// 所持数
			public int numDone;
			// ボーナスの点数
			public int bonusScore;
			// ボーナスのコイン
			public int bonusCoin;
			// 選ばれたインデックス
			public int choicedIdx;
			/// <summary>
			/// This starts empty and is replaced in GetListBoxBonus. MainPanelRoulette reads a
			/// sprite from it by index.
			/// </summary>
			public List<MainAnimal> listAnimal = new List<MainAnimal> ();
		}
		#endregion
	}
}
