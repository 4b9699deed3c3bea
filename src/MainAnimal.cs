/*
 * Holds one bear's stats, which MainAnimalManager fills in, and plays its collect effect. Done
 * raises the bear to local height moveY over waitDestroy seconds, fires the Get animator trigger
 * and destroys the object when that time ends.
 */
using UnityEngine;

public class MainAnimal : MonoBehaviour {

	public int no;	
	public int baseScore;	
	public int baseCoin;	
	public Sprite sprite;	
	[Tooltip("揃った時に飛び出して消えるまでの時間")] public float waitDestroy = 1;	
	public SKILL_TYPE skillType;
	public int skillVal;
	
	public string skillExplain;
	public string skillComment;
	
	public ACTIVE_BONUS_TYPE activeBonusType;	
	public int activeBonusVal;

	public bool isFever;

	private Animator animator;

	[System.NonSerialized] public int idxAnimal;
	[Tooltip("揃った時に飛び出す高さ")] public float moveY = 2.0f;

    void Awake ()
	{
		// Done depends on the Animator of the kuma.mdl child found here.
		animator = transform.FindChild ("kuma.mdl").GetComponent<Animator> ();
    }

  
  void Update ()
	{
	}

	public void Done()
	{
		iTween.MoveTo(this.gameObject, iTween.Hash(
			"y", moveY, "time", waitDestroy, "islocal", true));
		animator.SetTrigger ("Get");
		Destroy (this.gameObject, waitDestroy);
	}



}
