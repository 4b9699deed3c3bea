/*
 * Manages the one animal that can sit on this face of the cube, and reports which face of a
 * container the plane is on. Placement picks an animal index: a given one, a random one, or a
 * random one that avoids excluded indices. It then spawns that animal as a child, animates it
 * rising into place, and registers it in the shared animal manager's two parallel lists and
 * counter. DoneAnimal undoes that registration and can unlock the skill when the leader animal
 * finishes. GetCurrentPlane compares this plane's up vector with the container's axes.
 */
using UnityEngine;

namespace Tutorial_2 {
    public class MainCubePlane : MonoBehaviour {
        // 平面のアニマル
        public MainAnimal animal;

        void Start() {
        }

        void Update() {
        }

        /// <summary>
        /// Angles are rounded to whole degrees and tested for exactly 0 or 180, so only
        /// near-aligned orientations match. For example, an up vector pointing along the
        /// container's negative right gives angleRight 180 and returns LEFT.
        /// </summary>
        public PLANE GetCurrentPlane(Transform _transContainer) {
            // コンテナの3軸と自分の平面の法線との角度を求める。
            float angleTop = Mathf.Round(Vector3.Angle(transform.up, _transContainer.up));
            // 0だったら自平面と一致なので上面を返す。
            if (angleTop == 0) { return PLANE.TOP; }
            // 180だったら逆平面と一致なので下面を返す。
            if (angleTop == 180) { return PLANE.BOTTOM; }

            float angleRight = Mathf.Round(Vector3.Angle(transform.up, _transContainer.right));
            if (angleRight == 0) { return PLANE.RIGHT; }
            if (angleRight == 180) { return PLANE.LEFT; }

            // Only the forward axis is tested for 0, so FRONT covers 180 and also any angle that
            // matched none of the earlier tests.
            float anglefront = Mathf.Round(Vector3.Angle(transform.up, _transContainer.forward));
            if (anglefront == 0) { return PLANE.BACK; }
            return PLANE.FRONT;
        }

        public void SetAnimal(int _idx) {
            // Does nothing while an animal is already present, so DoneAnimal must clear the plane
            // before another animal can be placed.
            if (animal) { return; }
            GameObject objAnimal = Instantiate(MainStatics.animalManager.GetObjAnimal(_idx));
            // Passing false keeps the prefab's local transform relative to this plane instead of
            // its world pose.
            objAnimal.transform.SetParent(transform, false);
            animal = objAnimal.GetComponent<MainAnimal>();
            animal.idxAnimal = _idx;
            // スキル効果付きの場合表示する
            if (animal.activeBonusType != ACTIVE_BONUS_TYPE.NONE) {
                // The icon array is indexed by the bonus type minus one, and NONE is filtered out
                // first.
                GameObject obj = Instantiate(MainStatics.animalManager.objIconActiveBonus[((int)animal.activeBonusType) - 1]);
                obj.transform.SetParent(objAnimal.transform, false);
            }
            // The animal starts half a unit below the plane and slightly enlarged, then iTween
            // moves it up to local y 0 over 0.5 seconds.
            objAnimal.transform.localPosition = new Vector3(0, -0.5f, 0f);
            objAnimal.transform.localScale += new Vector3(0.1f, 0.1f, 0.1f);
            iTween.MoveTo(objAnimal.gameObject, iTween.Hash("y", 0, "time", 0.5f, "islocal", true));
            // リストに追加
            MainStatics.animalManager.listIdxAnimalOnCube.Add(_idx);
            MainStatics.animalManager.listAnimalOnCube.Add(animal);
            MainStatics.animalManager.animalNum++;
        }

        public void SetAnimal() {
            if (animal) { return; }
            int idx = UnityEngine.Random.Range(0, MainStatics.animalManager.GetListObjAnimal().Count);
            SetAnimal(idx);
        }

        public void SetAnimalIgnore(int _idxIgnore) {
            if (animal) { return; }
            int idx = 0;
            int cntForInfLoop = 0;
            // Draws again until the index differs from the ignored one. After 100 draws the last
            // index is used even if it matches, which also ends the loop when only one animal
            // exists.
            while (true) {
                idx = UnityEngine.Random.Range(0, MainStatics.animalManager.GetListObjAnimal().Count);
                if (idx != _idxIgnore) { break; }
                cntForInfLoop++;
                if (cntForInfLoop >= 100) { break; }
            }
            SetAnimal(idx);
        }

        public void SetAnimalIgnore(System.Collections.Generic.List<int> _listIdxIgnore) {
            if (animal) { return; }
            int idx = 0;
            int cntForInfLoop = 0;
            // Uses the same bounded retry, but rejects any index found in the list.
            while (true) {
                idx = UnityEngine.Random.Range(0, MainStatics.animalManager.GetListObjAnimal().Count);
                if (!_listIdxIgnore.Contains(idx)) { break; }
                cntForInfLoop++;
                if (cntForInfLoop >= 100) { break; }
            }
            SetAnimal(idx);
        }

        public void DoneAnimal(bool _fromSkill = false) {
            if (animal != null) {
                // Both positions are looked up before animal is cleared below. IndexOf finds the
                // first equal index, which is enough because the entries are plain values.
                int idx = MainStatics.animalManager.listIdxAnimalOnCube.IndexOf(animal.idxAnimal);
                int id = MainStatics.animalManager.listAnimalOnCube.IndexOf(animal);
                // スキル発動完了アニマルの場合
                if (!_fromSkill && animal.no == MainStatics.leaderNo) {
                    // スキル解禁
                    MainStatics.skillManager.SetAvailable(true);
                }
                animal.Done();
                animal = null;
                MainStatics.animalManager.listIdxAnimalOnCube.RemoveAt(idx);
                MainStatics.animalManager.listAnimalOnCube.RemoveAt(id);
                MainStatics.animalManager.animalNum--;
            }
        }
    }
}
