/*
 * Runs the leader animal's active skill. Init must come first: it reads the leader's skill type
 * and value, loads its sprites and writes the explanation and remaining-use text. SetAvailable
 * lights or dims the frame. UseSkill spends a use and fires the Cutin trigger on the panel UI's
 * Animator, and ExecSkill applies the effect when MainPanelUI.EndCutin ends the cut-in. limitNum
 * counts the remaining uses.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class MainSkillManager : MonoBehaviour {

	#region Public

	public Image imageLeader;

	public Image imageLeaderBack;

	public Image imageFrame;

	public Image imageCutin;

	public Text textSkillExplain;

	public Text textSkillCommnet;

	public Text textLimitNum;

	#endregion Public

	#region Serialized
	public uTools.uTweenColor tweenColor;

	public string stringLimitNum;

	public int limitNum = 3;

	public Color skillAvalableLeaderBack;
	#endregion Serialized

	private MainManager manager;

	private bool isSkillAvailable;

	private SKILL_TYPE skillType;

	private int skillVal;

	private Color defaultLeaderBack;
	
	void Start () {
	
	}
	
	void Update () {
	
	}

	public void Init(){
		this.manager = GetComponent<MainManager> ();
		this.skillType = MainStatics.animalManager.leaderAnimal.skillType;
		this.skillVal = MainStatics.animalManager.leaderAnimal.skillVal;
		string path = Const.PATH_IMAGE_ANIMAL + MainStatics.leaderNo;
		this.imageLeader.sprite = Resources.Load(path, typeof(Sprite)) as Sprite;
		this.imageLeader.enabled = true;
		this.defaultLeaderBack = this.imageLeaderBack.color;

		// カットイン
		path = Const.PATH_IMAGE_ANIMAL + MainStatics.leaderNo;
		this.imageCutin.sprite = Resources.Load(path, typeof(Sprite)) as Sprite;
		this.textSkillExplain.text = MainStatics.animalManager.leaderAnimal.skillExplain;
		this.textSkillCommnet.text = MainStatics.animalManager.leaderAnimal.skillComment;
		string str = this.stringLimitNum;
		// Every "n" character in the template becomes the count, so "n left" with 3 shows "3
		// left".
		str = str.Replace ("n", this.limitNum.ToString ());
		this.textLimitNum.text = str;
	}

	public void SetAvailable(bool _flag){
		if (_flag) {
			// With no uses left, a request to enable is ignored and the frame stays dim.
			if (this.limitNum > 0) {
				this.isSkillAvailable = true;

				// フレームを輝かせる
				this.tweenColor.enabled = true;

				this.imageLeaderBack.color = this.skillAvalableLeaderBack;
			}
		} else {
			this.isSkillAvailable = false;

			// フレームを点滅停止
			this.tweenColor.enabled = false;
			// Puts the frame back to the tween's starting color.
			this.imageFrame.color = this.tweenColor.from;

			this.imageLeaderBack.color = this.defaultLeaderBack;
		}
	}

	public void UseSkill(){
		// アニメーション中でない、かつスキルが発動可能なら
		if (this.isSkillAvailable && !manager.cubeContainer.isLock) {
			// The use is spent here, before the cut-in; ExecSkill only shows the new count.
			this.limitNum -= 1;
			SetAvailable (false);
			manager.panelUI.animator.SetTrigger ("Cutin");
			Sound.PlaySe ("skill");
		}
	}

	/**
	 * スキル発動
	 */
	public void ExecSkill(){
		// 左上に残りの使用回数
		string str = this.stringLimitNum;
		str = str.Replace ("n", this.limitNum.ToString ());
		this.textLimitNum.text = str;
		// 使用回数上限に達して発動できなくなったら顔の色を薄く
		if (this.limitNum <= 0) {
			this.imageLeader.color = Color.gray;
		}
		// 実行
		switch(this.skillType){
			case SKILL_TYPE.ANIMAL_DONE :
				if (MainStatics.isFever) {
					// During fever the count scales with cubeNum: skillVal 2 with 3 cubes passes
					// 6.
					manager.cubeContainer.RandomDoneByNum (this.skillVal * MainStatics.cubeNum);
				} else {
					manager.cubeContainer.RandomDone (this.skillVal);
				}
				break;
			case SKILL_TYPE.MAGIC_TIME :
				manager.SetFeverBySec (this.skillVal);
				break;
			case SKILL_TYPE.ADD_TIME :
				manager.AddTime (this.skillVal, false);
				break;
		}
	}
}
