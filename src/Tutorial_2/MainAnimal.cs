/*
 * Carries one animal kind's data, which the manager's loader writes from the server reply, and
 * plays the effect when that animal is matched. Done raises the object, fires the Get trigger and
 * destroys it, using waitDestroy for both the move time and the destroy delay, so the object
 * vanishes as the rise ends.
 */
using UnityEngine;

namespace Tutorial_2
{
	/// <summary>
	/// ゲーム内で使用される動物クラス
	/// </summary>
	public class MainAnimal : MonoBehaviour {

		public int no;								// 動物No
		public int baseScore;						// 基本のスコア
		public int baseCoin;						// 基本のコイン
		public Sprite sprite;						// 画像
		public SKILL_TYPE skillType;				// スキルタイプ
		public int skillVal;						// スキルの値
		public string skillExplain; 				// スキルの説明
		public string skillComment;					// スキルのコメント
		public ACTIVE_BONUS_TYPE activeBonusType;	// アクティブボーナスタイプ
		public int activeBonusVal;					// アクティブボーナスの値
		public bool isFever;						// フィーバー時のみのキャラか

		[System.NonSerialized]
		public int idxAnimal; 						// 動物配列番号
		
		[Tooltip("揃った時に飛び出す高さ")]
		public float moveY=2f;	

		[Tooltip("揃った時に飛び出して消えるまでの時間")]
		public float waitDestroy=1f;	

		private Animator animator;			
		
		void Awake () {
			animator = transform.FindChild ("kuma.mdl").GetComponent<Animator> ();
		}

		void Update () {
		
		}

		public void Done(){
			// islocal makes y a local-space height, so the rise is measured in the parent's space.
			iTween.MoveTo(gameObject, iTween.Hash("y",moveY, "time",waitDestroy,"islocal",true));
			animator.SetTrigger("Get");
			Object.Destroy(gameObject, waitDestroy);
		}
	}
}
