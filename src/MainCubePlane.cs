/*
 * Manages one panel on a cube face and the single animal it can hold. GetCurrentPlane works out
 * which face the panel is on by comparing the panel's up axis with the container's axes. The
 * SetAnimal variants pick a prefab index, then create the animal under the panel and animate it
 * into place. They add the animal to the shared lists and counter on MainStatics.animalManager.
 * DoneAnimal removes those entries again, so the lists and animalNum stay in step with the animals
 * actually on the cube.
 */
using UnityEngine;
using System.Collections.Generic;

public class MainCubePlane : MonoBehaviour {

    public MainAnimal          animal;

    void Start () {
	
	}
	
	void Update () {
	
	}

    // ----------------------------------------------
    // このパネルが面しているキューブの面を返す
    // ----------------------------------------------
    public PLANE GetCurrentPlane (Transform _transContainer) {
        // Angles are rounded to whole degrees so small float error still counts as aligned, e.g.
        // 179.6 rounds to 180 and gives BOTTOM.
        float angleUp = Mathf.Round (Vector3.Angle (transform.up, _transContainer.up));
        if (angleUp == 0) {
            return PLANE.TOP;
        }
        if (angleUp == 180) {
            return PLANE.BOTTOM;
        }
        // Reached only when the panel's up is not along the container's up or down.
        float angleRight = Mathf.Round (Vector3.Angle (transform.up, _transContainer.right));
        if (angleRight == 0) {
            return PLANE.RIGHT;
        }
        if (angleRight == 180) {
            return PLANE.LEFT;
        }
        float angleForward = Mathf.Round (Vector3.Angle (transform.up, _transContainer.forward));
        if (angleForward == 0) {
            return PLANE.BACK;
        }
        // Anything left over falls through to FRONT, including a forward angle of 180 or a tilt
        // that matches no axis.
        return PLANE.FRONT;
    }

    // ----------------------------------------------
    // 動物をセット
    // ----------------------------------------------
    public void SetAnimal (int _idx) {
        // A panel holds at most one animal, so a second call does nothing and the lists are not
        // counted twice.
        if (animal) {
            return;
        }

        GameObject obj = (GameObject)Instantiate (MainStatics.animalManager.GetObjAnimal (_idx));
        obj.transform.SetParent (transform, false);
        animal = obj.GetComponent<MainAnimal> ();
        animal.idxAnimal = _idx;

        // 特殊アイコンにより必要であれば表示する
        if (animal.activeBonusType != ACTIVE_BONUS_TYPE.NONE) {
            // The bonus type's integer value minus one picks the icon prefab, and the icon is
            // parented to the animal.
            GameObject iconActiveBonus = (GameObject)Instantiate (MainStatics.animalManager.objIconActiveBonus [(int)animal.activeBonusType-1]);
            iconActiveBonus.transform.SetParent (obj.transform, false);
        }

        // The animal starts half a unit below the panel, grows by 0.1 on each axis, and rises to
        // local y 0 over half a second.
        obj.transform.localPosition  = new Vector3 (0, -(0.5f), 0);
        obj.transform.localScale    += new Vector3 (0.1f, 0.1f, 0.1f);
        iTween.MoveTo (
            obj.gameObject,
            iTween.Hash ("y", 0, "time", 0.5f, "islocal", true)
        );

        // ステータスに格納
        MainStatics.animalManager.listIdxAnimalOnCube.Add (_idx);
        MainStatics.animalManager.listAnimalOnCube.Add (animal);
        MainStatics.animalManager.animalNum++;
    }
    public void SetAnimal () {
        if (animal) {
            return;
        }
        int randBase = Random.Range (0, MainStatics.animalManager.GetListObjAnimal ().Count);
        SetAnimal (randBase);
    }

    // ----------------------------------------------
    // 指定された以外の動物をセット
    // ----------------------------------------------
    public void SetAnimalIgnore (int _idxIgnore) {
        if (animal) {
            return;
        }
        int randBase = 0;
        int maxCount = 0;
        // Redraws until the index differs. After 100 tries the last draw is used even if it is the
        // ignored one, e.g. when only one prefab exists.
        while (true) {
            randBase = Random.Range (0, MainStatics.animalManager.GetListObjAnimal().Count);
            if (randBase != _idxIgnore) {
                break;
            }
            maxCount++;
            if (maxCount >= 100) {
                break;
            }
        }
        SetAnimal (randBase);
    }
    public void SetAnimalIgnore (List<int> _listIdxIgnore) {
        if (animal) {
            return;
        }
        int randBase = 0;
        int maxCount = 0;
        while (true) {
            randBase = Random.Range (0, MainStatics.animalManager.GetListObjAnimal().Count);
            // Same capped redraw, but any index in the list is rejected.
            if (!_listIdxIgnore.Contains (randBase)) {
                break;
            }
            maxCount++;
            if (maxCount >= 100) {
                break;
            }
        }
        SetAnimal (randBase);
    }

    // ----------------------------------------------
    // 動物を消す
    // ----------------------------------------------
    public void DoneAnimal (bool _fromSkill=false) {
        if (animal != null) {
            // Both positions are looked up before the animal reference is cleared, because the
            // lookups need it.
            int indexOfIdxAnimal     = MainStatics.animalManager.listIdxAnimalOnCube.IndexOf (animal.idxAnimal);
            int indexOfObjAnimal     = MainStatics.animalManager.listAnimalOnCube.IndexOf (animal);

            // スキルの使用判定
            if (!_fromSkill) {
                // Removing the leader animal by normal play makes the skill available, while
                // removals caused by a skill do not.
                if (animal.no == MainStatics.leaderNo) {
                    MainStatics.skillManager.SetAvailable (true);
                }
            }
            
            // 状態フラグをたてる
            animal.Done ();
            animal = null;

            // ステータスから除去
            MainStatics.animalManager.listIdxAnimalOnCube.RemoveAt (indexOfIdxAnimal);
            MainStatics.animalManager.listAnimalOnCube.RemoveAt (indexOfObjAnimal);
            MainStatics.animalManager.animalNum--;
        }
    }

}
