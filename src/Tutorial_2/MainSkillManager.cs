/*
 * Manages the leader animal's skill. Init loads the leader's icon, cut-in image, texts and
 * remaining-use label, and it must run first because it also fetches the MainManager. SetAvailable
 * switches the highlight tween and background on, only while uses remain, or off. UseSkill
 * (refused while the cube container is locked) and UseSkillForce start the "Cutin" animation and
 * disable the skill. ExecSkill, which is reached from MainPanelUI.EndCutin, uses up one charge,
 * updates the label, greys the icon at zero and applies the effect for skillType.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Tutorial_2
{
	// スキル
	public class MainSkillManager : MonoBehaviour
	{
		#region instance
		// リーダーのアイコン
		public Image imageLeader;
		// リーダーのアイコンの背景
		public Image imageLeaderBack;
		// リーダーのアイコンのフレーム
		public Image imageFrame;
		// カットインの画像
		public Image imageCutin;
		// スキルの説明
		public Text textSkillExplain;
		// スキルの評価
		public Text textSkillCommnet;
		// 使用可能回数
		public Text textLimitNum;
		// カラーTween
		public uTools.uTweenColor tweenColor;
		// 使用可能回数の固定テキスト
		public string stringLimitNum;
		// スキルが使える時は背景を変化させる
		public Color skillAvalableLeaderBack;
		// 使用可能回数
		public int limitNum = 3;
		#endregion

		#region project
		// マネージャー
		private MainManager manager;
		// スキルが使えるか
		private bool isSkillAvailable;
		// スキルタイプ
		private SKILL_TYPE skillType;
		// スキルの数値
		private int skillVal;
		// リーダーのアイコンの背景の通常色
		private Color defaultLeaderBack;
		#endregion

		#region method
		void Start ()
		{
		}

		void Update ()
		{
		}

		public void Init ()
		{
			// This is the only place the manager is assigned, so UseSkill and ExecSkill depend on
			// Init.
			manager = GetComponent<MainManager> ();

			skillType = MainStatics.animalManager.leaderAnimal.skillType;
			skillVal = MainStatics.animalManager.leaderAnimal.skillVal;
			string path = Const.PATH_IMAGE_ANIMAL + MainStatics.leaderNo;
			imageLeader.sprite = Resources.Load (path, typeof(Sprite)) as Sprite;
			imageLeader.enabled = true;
			defaultLeaderBack = imageLeaderBack.color;

			path = Const.PATH_IMAGE_ANIMAL + MainStatics.leaderNo;
			imageCutin.sprite = Resources.Load (path, typeof(Sprite)) as Sprite;
			textSkillExplain.text = MainStatics.animalManager.leaderAnimal.skillExplain;
			textSkillCommnet.text = MainStatics.animalManager.leaderAnimal.skillComment;
			string textLimitNum = stringLimitNum;
			// Every "n" character in the template is replaced by the count. For example, a
			// template reading "n left" becomes "3 left".
			textLimitNum = textLimitNum.Replace ("n", limitNum.ToString ());
			this.textLimitNum.text = textLimitNum;
		}

		// スキルの使用可能を切り替え
		public void SetAvailable (bool _flag)
		{
			if (_flag) {
				// Turning the skill on is ignored once no uses remain. Turning it off always
				// resets the frame to the tween's start colour and the background to its default.
				if (limitNum > 0) {
					isSkillAvailable = true;
					tweenColor.enabled = true;
					imageLeaderBack.color = skillAvalableLeaderBack;
				}
			} else {
				isSkillAvailable = false;
				tweenColor.enabled = false;
				imageFrame.color = tweenColor.from;
				imageLeaderBack.color = defaultLeaderBack;
			}
		}

		// スキルを使用
		public void UseSkill ()
		{
			// Unlike UseSkillForce, this refuses while the cube container is locked.
			if (isSkillAvailable && !manager.cubeContainer.isLock) {
				manager.panelUI.animator.SetTrigger ("Cutin");
				Sound.PlaySe ("skill");
				SetAvailable (false);
			}
		}

		// 強制でスキルを使用
		public void UseSkillForce ()
		{
			if (isSkillAvailable) {
				manager.panelUI.animator.SetTrigger ("Cutin");
				Sound.PlaySe ("skill");
				SetAvailable (false);
			}
		}

		// スキルを実行
		public void ExecSkill ()
		{
			// The charge is used up when the skill executes, not when the cut-in starts.
			limitNum--;
			string textLimitNum = stringLimitNum;
			textLimitNum = textLimitNum.Replace ("n", limitNum.ToString ());
			this.textLimitNum.text = textLimitNum;
			if (limitNum <= 0) {
				imageLeader.color = Color.gray;
			}

			// Skill types not listed here have no effect beyond using up the charge.
			switch (skillType) {
			case SKILL_TYPE.ANIMAL_DONE:
				manager.cubeContainer.RandomDoneForTutorial ();
				break;
			case SKILL_TYPE.MAGIC_TIME:
				manager.SetFeverBySec (skillVal);
				break;
			case SKILL_TYPE.ADD_TIME:
				manager.AddTime (skillVal);
				break;
			}
		}
		#endregion
	}
}
