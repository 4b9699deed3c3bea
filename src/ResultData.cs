/*
 * Plain data containers for one play result: ResultData gathers score, coins, time bonus, high
 * scores, coin balances and box bonuses. ResultGetAnimal describes one obtained animal with its
 * sprite and coin amount.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;

public class ResultGetAnimal {
	public Sprite spriteAnimal = null;
	public MainAnimal animal = null;
	public int getCoin = 0;
	public bool isBonus = false;	//レベルアップしたか
}

public class ResultData {
	public int score = 0;
	public int coin = 0;
	public float time = 0f;
	public float timeBonusMul = 0f;
	public int timeBonusVal = 0;
	public bool isHighScoreAtWeek = false;
	public bool isHighScoreAtAll = false;
	public int highScoreAtWeek = 0;
	public int highScoreAtAll = 0;

	public int beforeHavingCoin = 0;
	public int afterHavingCoin=0;
	public int gachaPrice = 0;

	public int boxBonusScore = 0;
	public int boxBonusCoin = 0;

	public List<MainAnimal> listGetAnimal = null;

}
