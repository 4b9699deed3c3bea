/*
 * Holds inspector-assigned UI references for one ranking row; the component contains no logic and
 * sets none of these fields itself.
 */
using UnityEngine;
using UnityEngine.UI;


public class MypageRankingRow : MonoBehaviour {

	public Text textRank;
	public Text textName;
	public Text textScore;
	public Text textComment;
	public Image imageLeader;
	public Image imageCrown;
	public GameObject objBtnHeart;
	public GameObject objPanelLimit;
	public GameObject[] objImageStars;
}
