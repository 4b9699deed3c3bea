/*
 * Builds a cube of cubeNum³ MainCube objects under a rotating pivot, turns mouse swipes into
 * 90-degree slice twists, and clears rows of matching animals on the outer faces. Update records a
 * press on a face collider; on release it picks an axis and direction from the swipe and calls
 * Twist, which parents one slice to RotateCubeContainerInner and tweens it. OnCompleteTwistTween
 * hands the cubes back to RotateCubeContainerOuter, recomputes their grid indices from position,
 * and runs a line check that scores, removes and refills. ShuffleCube reuses that reparenting
 * without animation. The flags isTwisting, isChecking and isLock block input while work is under
 * way.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Tutorial_2
{
    /// <summary>
    /// メインキューブコンテナ（親）
    /// </summary>
    public class MainCubeContainer : MonoBehaviour
    {
        /// <summary>
        /// Prefab cloned once per grid cell by MakeCube; GetComponent&lt;MainCube&gt; is called on
        /// each clone, so the prefab needs that component.
        /// </summary>
        public GameObject objCube;
        /// <summary>
        /// Pivot for turning the whole cube. Between twists every cube is its child, and grid
        /// indices are read back from positions in its local space.
        /// </summary>
        public Transform RotateCubeContainerOuter;
        /// <summary>
        /// Temporary parent for the one slice being turned. Its localRotation is put back to
        /// identity after each twist or shuffle, so the next 90-degree turn starts from zero.
        /// </summary>
        public Transform RotateCubeContainerInner;
        /// <summary>
        /// Told to advance or close the tutorial explanation when Twist runs during certain
        /// tutorial steps.
        /// </summary>
        [SerializeField]
        private MainManager mainManager;

        /// <summary>
        /// True only while MakeCube or SetAnimalFirstForLineMode is running; both are synchronous,
        /// so it falls back to false before either returns.
        /// </summary>
        [System.NonSerialized]
        public bool isProcessing;
        /// <summary>
        /// Start replaces this with GlobalManager.cubeNum whenever that value is not -1, so the
        /// Inspector range does not bound the final value.
        /// </summary>
        [Range(2, 2), Tooltip("現状2しか対応していない")]
        public int cubeNum = 2;
        /// <summary>
        /// Number of shuffles SetAnimalFirstForLineMode keeps. A shuffle that leaves a finished
        /// line does not count toward it.
        /// </summary>
        public int shuffleNum = 20;
        /// <summary>
        /// Euler angles applied to RotateCubeContainerOuter after MakeCube and by ResetRotation.
        /// </summary>
        public Vector3 defaultRotation = new Vector3(-30f, 45f, -30f);
        /// <summary>
        /// Degrees of pivot rotation per unit of mouse axis input while dragging on empty space.
        /// </summary>
        public float cameraMoveSpeed = 5.0f;
        public float delayCheckLined = 1.5f;

        /// <summary>
        /// Edge length of one cube. It sets both the spacing in MakeCube and offsetPos, so the
        /// index recovery in the twist handlers assumes cubes sit exactly cubeScale apart.
        /// </summary>
        [System.NonSerialized]
        public float cubeScale = 1.0f;
        /// <summary>
        /// Grid of cubes indexed [x, y, z]. It is rewritten after every twist or shuffle so that
        /// each entry matches the cube's own x, y, z and its "x_y_z" name.
        /// </summary>
        [System.NonSerialized]
        public MainCube[,,] arrCube;
        /// <summary>
        /// Starts true and is set true again by Twist. Nothing in this class sets it false, so
        /// input stays blocked until another component clears it.
        /// </summary>
        [System.NonSerialized]
        public bool isLock = true;
        /// <summary>
        /// Half the grid's extent, (cubeNum - 1) * cubeScale / 2. For 2 cubes of scale 1 it is 0.5:
        /// cubes sit at -0.5 or 0.5 in pivot space, and adding 0.5 gives indices 0 and 1.
        /// </summary>
        private float offsetPos;
        /// <summary>
        /// Raycast mask that holds only the "Plane" layer, so presses hit face colliders and
        /// nothing else.
        /// </summary>
        private LayerMask layerMask;
        /// <summary>
        /// Screen position of the press. Release compares against it to tell a tap from a swipe and
        /// to get the swipe direction.
        /// </summary>
        private Vector3 touchPos;
        /// <summary>
        /// Cube under the current press, or null. Non-null marks a face press in progress; null
        /// lets a drag rotate the whole cube.
        /// </summary>
        private MainCube touchCube;
        /// <summary>
        /// Face collider hit on the press. Its up vector decides which axis the touched face looks
        /// along.
        /// </summary>
        private Transform transTouchedCubePlane;
        /// <summary>
        /// Set from the start of a twist or shuffle until its completion handler has re-indexed the
        /// cubes; Update ignores input meanwhile.
        /// </summary>
        private bool isTwisting;
        /// <summary>
        /// True only while a line check runs; Update ignores input during it.
        /// </summary>
        private bool isChecking;
        /// <summary>
        /// Enables whole-cube rotation by dragging; set through SetIsCubeRotation.
        /// </summary>
        private bool isCubeRotation;
        /// <summary>
        /// Marker spawned on the pressed face. Twist reads its position and rotation, and it is
        /// destroyed on release or by TwistAuto.
        /// </summary>
        private GameObject guide;

        //スワイプで引っ張るオブジェクト
        public GameObject guideObj;
        //揃わせた後に出すゴールのオブジェクト
        public GameObject rollObj;

        private Ray ray = new Ray();
        private RaycastHit raycastHit = new RaycastHit();

        /// <summary>
        /// Cubes currently parented to RotateCubeContainerInner. Twist and ShuffleCube fill it, and
        /// the completion handlers empty it after handing the cubes back.
        /// </summary>
        private List<MainCube> listTwistCube = new List<MainCube>();
        /// <summary>
        /// Face planes found in completed lines during one check, kept free of duplicates, and
        /// cleared before the check returns.
        /// </summary>
        private List<MainCubePlane> listDoneCubePlane = new List<MainCubePlane>();
        /// <summary>
        /// Scratch list that pairs up animal indices while CheckLinedAnimal decides how many score
        /// boxes to prepare.
        /// </summary>
        private List<int> listDoneIdxAnimal = new List<int>();
        /// <summary>
        /// Count of AddAnimal calls scheduled by RandomDone but not yet run; RandomDone raises it
        /// for each Invoke, and AddAnimal lowers it.
        /// </summary>
        public int addWaitNum;

        //チュートリアル用----------------------------------------------------------------
        [SerializeField, Tooltip("0：初回スワイプ後\n1：マジッくま突入後(1組目)\n2：マジッくま突入後(2組目)\n3：マジッくまで1回揃えた後")]
        private DataAddAnimal[] addAnimals;
        /// <summary>
        /// Next entry of addAnimals to use. AddAnimalForTutorial uses one entry per call and
        /// advances, so calls beyond the array length throw.
        /// </summary>
        private int idxAddAnimals;
        /// <summary>
        /// RandomDoneForTutorial removes the first animal on the cube whose idxAnimal equals this
        /// value.
        /// </summary>
        [SerializeField, Tooltip("スキルで消すくまのインデックス")]
        private int idxAnimalAtSkillDone = 1;
        /// <summary>
        /// Axis name ("X", "Y" or "Z") a tutorial twist must use. Empty means Twist accepts any
        /// swipe.
        /// </summary>
        private string limitedFixedPos = string.Empty;
        /// <summary>
        /// Direction, 1 or -1, a limited twist must use.
        /// </summary>
        private int limitedDir;
        /// <summary>
        /// Index along limitedFixedPos that the touched cube must sit on for a limited twist; -1
        /// when no limit is set.
        /// </summary>
        private int limitedLine = -1;
        private static Dictionary<string, int> dx = new Dictionary<string, int>()
        {   { PLANE.TOP.ToString(), 2 },
            { PLANE.BOTTOM.ToString(), 0 },
            { PLANE.FRONT.ToString(), 1 },
            { PLANE.BACK.ToString(), 2 },
            { PLANE.LEFT.ToString(), 0 },
            { PLANE.RIGHT.ToString(), 1 }
        };

        private static Dictionary<string, int> dy = new Dictionary<string, int>()
        {   { PLANE.TOP.ToString(), 0 },
            { PLANE.BOTTOM.ToString(), 2 },
            { PLANE.FRONT.ToString(), 2 },
            { PLANE.BACK.ToString(), 1 },
            { PLANE.LEFT.ToString(), 1 },
            { PLANE.RIGHT.ToString(), 0 }
        };
        /// <summary>
        /// One scripted placement for AddAnimalForTutorial: a single animal index and parallel
        /// arrays of coordinates and faces. Only the first two entries of each array are read, so
        /// each array needs at least two.
        /// </summary>
        [System.Serializable]
        public class DataAddAnimal
        {
            public int idxAnimal;
            public int[] x;
            public int[] y;
            public int[] z;
            public PLANE[] plane;
        }
        //---------------------------------------------------------------------------------

        /// <summary>
        /// Use this for initialization.
        /// </summary>
        private void Start()
        {
            // Runs before any MakeCube call can use arrCube, so the array is sized from the final
            // cubeNum. The value is also copied to MainStatics.cubeNum for other components.
            if (GlobalManager.cubeNum != -1) { cubeNum = GlobalManager.cubeNum; }
            MainStatics.cubeNum = cubeNum;

            //キューブ保持用配列の宣言
            arrCube = new MainCube[cubeNum, cubeNum, cubeNum];

            //CubePlaneを含む全てのレイヤーを検出
            layerMask = (1 << LayerMask.NameToLayer("Plane"));

            //offsetPosを再計算
            offsetPos = (cubeNum - 1) * (cubeScale / 2);
            // Moves the container so that, with unrotated unit-scale parents, the pivot's world
            // position lands on the grid's centre. For 2 cubes: container at -0.5, pivot at local
            // 0.5, world 0, midway between cube centres 0 and 1.
            transform.position = new Vector3(-offsetPos, -offsetPos, -offsetPos);
            RotateCubeContainerOuter.localPosition = new Vector3(offsetPos, offsetPos, offsetPos);

            // Prepares iTween on the slice pivot before the first Twist tweens it.
            iTween.Init(RotateCubeContainerInner.gameObject);
        }


        /// <summary>
        /// Update is called once per frame.
        /// </summary>
        private void Update()
        {

            // Drops all input while a twist or check runs, while locked, during the skill cut-in,
            // or while the game is paused by timeScale 0.
            if (isTwisting || isChecking || isLock || MainStatics.isSkillCutin || Time.timeScale == 0.0f) { return; }

            //左クリックが押された時
            if (Input.GetMouseButtonDown(0))
            {
                // Stored even when the ray misses, but only used on release after a face was hit.
                touchPos = Input.mousePosition;

                //Rayを飛ばして当たり判定
                ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                // Casts up to 100 units against face colliders only. A miss leaves touchCube null,
                // so holding the button rotates the whole cube instead.
                if (Physics.Raycast(ray, out raycastHit, 100, layerMask))
                {
                    transTouchedCubePlane = raycastHit.collider.transform;
                    // The collider's parent is the cube, named "x_y_z" by MakeCube or the twist
                    // handlers; parsing that name finds the cube in arrCube. A name in any other
                    // format throws here.
                    string[] posArray = raycastHit.collider.transform.parent.name.Split('_');
                    touchCube = arrCube[int.Parse(posArray[0]), int.Parse(posArray[1]), int.Parse(posArray[2])];
                    // Spawns the swipe marker at the hit face and parents it there, so it follows
                    // the face if the cube turns.
                    guide = Instantiate(guideObj);
                    guide.transform.position = raycastHit.collider.transform.position;
                    guide.transform.rotation = raycastHit.collider.transform.rotation;
                    guide.transform.parent = raycastHit.collider.transform;
                }
            }
            //左クリック押しっぱなしの時
            else if (Input.GetMouseButton(0) && touchCube == null && isCubeRotation)
            {
                //CubePlaneにヒットしなかったとき
                if (!MainStatics.isLockRotation)
                {
                    // Mouse Y tilts around the pivot's local X axis and Mouse X turns around its
                    // local Y axis; the minus sign makes a rightward drag turn the cube one way
                    // rather than the other.
                    RotateCubeContainerOuter.Rotate(Input.GetAxis("Mouse Y") * cameraMoveSpeed, Input.GetAxis("Mouse X") * -cameraMoveSpeed, 0f);
                }
            }
            //左クリックを離した時(任意のオブジェクトにヒットしていたとき)
            else if (Input.GetMouseButtonUp(0) && touchCube != null)
            {
                //ガイド削除
                GameObject rollEffect = Instantiate(rollObj);
                // Spawns the roll effect where the marker was, under the same face, then destroys
                // the marker.
                rollEffect.transform.position = guide.transform.position;
                rollEffect.transform.rotation = guide.transform.rotation;
                rollEffect.transform.parent = guide.transform.parent;
                // Twist below still reads guide; this works because Unity's Destroy takes effect
                // only at the end of the frame.
                Destroy(guide);

                //どの平面が押されたのか
                float angleUp = Mathf.Round(Vector3.Angle(transTouchedCubePlane.up, RotateCubeContainerOuter.up));
                // Each angle is rounded to whole degrees, so only faces lying within half a degree
                // of a pivot axis match the 0 or 180 tests below. A face at any other angle leads
                // to no twist.
                float angleRight = Mathf.Round(Vector3.Angle(transTouchedCubePlane.up, RotateCubeContainerOuter.right));
                float angleForward = Mathf.Round(Vector3.Angle(transTouchedCubePlane.up, RotateCubeContainerOuter.forward));

                //スワイプ方向の大まか判定用
                Vector2 swipeDir = (Input.mousePosition - touchPos).normalized;

                // Equal positions give a zero vector, whose normalized form has no direction.
                if (Input.mousePosition == touchPos)
                {
                    // A tap without a drag has no direction, so no row is twisted.
                }
                //Y軸固定
                else if (angleUp == 0 || angleUp == 180)
                {
                    // Vector2.Angle takes only the x and y of the pivot's world axes. The swipe is
                    // compared against the flat shadow of those axes, not a full camera
                    // projection.
                    float degUpFown = Vector2.Angle(swipeDir, RotateCubeContainerOuter.forward);
                    float degfownUp = Vector2.Angle(swipeDir, RotateCubeContainerOuter.right);

                    // Folds each angle into 0 to 90, so both directions along an axis count as the
                    // same alignment. Example: 150 degrees becomes 30.
                    float degUpFown2 = degUpFown <= 90 ? degUpFown : 180 - degUpFown;
                    float degfownUp2 = degfownUp <= 90 ? degfownUp : 180 - degfownUp;

                    if (angleUp == 0)
                    {
                        // Top face: the swipe follows whichever axis it is closer to, with ties
                        // going to forward. Example: 20 to forward and 100 to right fold to 20 and
                        // 80, and 20 ≤ 90 gives Twist("X", 1). The same swipe on the bottom face
                        // below gives Twist("X", -1).
                        if (degUpFown2 <= degfownUp2)
                        {
                            if (degUpFown <= 90)
                            {
                                Twist("X", 1);
                            }
                            else
                            {
                                Twist("X", -1);
                            }
                        }
                        else
                        {
                            if (degfownUp <= 90)
                            {
                                Twist("Z", -1);
                            }
                            else
                            {
                                Twist("Z", 1);
                            }
                        }
                    }
                    else
                    {
                        if (degUpFown2 <= degfownUp2)
                        {
                            if (degUpFown <= 90)
                            {
                                Twist("X", -1);
                            }
                            else
                            {
                                Twist("X", 1);
                            }
                        }
                        else
                        {
                            if (degfownUp <= 90)
                            {
                                Twist("Z", 1);
                            }
                            else
                            {
                                Twist("Z", -1);
                            }
                        }
                    }
                }

                //Z軸固定
                else if (angleRight == 0 || angleRight == 180)
                {
                    // A face along the pivot's right axis compares the swipe with forward and up.
                    // Twists are about Y or Z, and their signs flip between 0 and 180.
                    float degUpFown = Vector2.Angle(swipeDir, RotateCubeContainerOuter.forward);
                    float degfownUp = Vector2.Angle(swipeDir, RotateCubeContainerOuter.up);

                    float degUpFown2 = degUpFown <= 90 ? degUpFown : 180 - degUpFown;
                    float degfownUp2 = degfownUp <= 90 ? degfownUp : 180 - degfownUp;

                    if (angleRight == 0)
                    {
                        if (degUpFown2 <= degfownUp2)
                        {
                            if (degUpFown <= 90)
                            {
                                Twist("Y", -1);
                            }
                            else
                            {
                                Twist("Y", 1);
                            }
                        }
                        else
                        {
                            if (degfownUp <= 90)
                            {
                                Twist("Z", 1);
                            }
                            else
                            {
                                Twist("Z", -1);
                            }
                        }
                    }
                    else
                    {
                        if (degUpFown2 <= degfownUp2)
                        {
                            if (degUpFown <= 90)
                            {
                                Twist("Y", 1);
                            }
                            else
                            {
                                Twist("Y", -1);
                            }
                        }
                        else
                        {
                            if (degfownUp <= 90)
                            {
                                Twist("Z", -1);
                            }
                            else
                            {
                                Twist("Z", 1);
                            }
                        }
                    }
                }

                //X軸固定
                else if (angleForward == 0 || angleForward == 180)
                {
                    // A face along the pivot's forward axis compares the swipe with up and right.
                    // Twists are about X or Y, and their signs flip between 0 and 180.
                    float degUpFown = Vector2.Angle(swipeDir, RotateCubeContainerOuter.up);
                    float degfownUp = Vector2.Angle(swipeDir, RotateCubeContainerOuter.right);

                    float degUpFown2 = degUpFown <= 90 ? degUpFown : 180 - degUpFown;
                    float degfownUp2 = degfownUp <= 90 ? degfownUp : 180 - degfownUp;

                    if (angleForward == 0)
                    {
                        if (degUpFown2 <= degfownUp2)
                        {
                            if (degUpFown <= 90)
                            {
                                Twist("X", -1);
                            }
                            else
                            {
                                Twist("X", 1);
                            }
                        }
                        else
                        {
                            if (degfownUp <= 90)
                            {
                                Twist("Y", 1);
                            }
                            else
                            {
                                Twist("Y", -1);
                            }
                        }

                    }
                    else
                    {
                        if (degUpFown2 <= degfownUp2)
                        {
                            if (degUpFown <= 90)
                            {
                                Twist("X", 1);
                            }
                            else
                            {
                                Twist("X", -1);
                            }
                        }
                        else
                        {
                            if (degfownUp <= 90)
                            {
                                Twist("Y", -1);
                            }
                            else
                            {
                                Twist("Y", 1);
                            }
                        }
                    }
                }
                // Cleared after every release, whether or not a twist ran, so the next drag
                // without a face hit can rotate the whole cube.
                touchCube = null;
            }
        }

        /// <summary>
        /// Switches drag-to-rotate of the whole cube on or off in Update.
        /// </summary>
        public void SetIsCubeRotation(bool _flag)
        {
            isCubeRotation = _flag;
        }

        /// <summary>
        /// Puts the pivot back to defaultRotation. This turns the whole cube but leaves every
        /// cube's indices and faces as they are.
        /// </summary>
        public void ResetRotation()
        {
            RotateCubeContainerOuter.eulerAngles = defaultRotation;
        }

        /// <summary>
        /// キューブを作成する
        /// </summary>
        public void MakeCube()
        {
            // Lays out the grid, then hands each cube to the pivot. Start must have run first,
            // because arrCube and the pivot's position come from it.
            isProcessing = true;
            for (int i = 0; i < cubeNum; i++)
            {
                for (int j = 0; j < cubeNum; j++)
                {
                    for (int k = 0; k < cubeNum; k++)
                    {
                        //オブジェクト生成
                        var cube = Instantiate(objCube);
                        // The "i_j_k" name is what Update parses after a raycast, so it must match
                        // the indices stored below.
                        cube.name = i + "_" + j + "_" + k;

                        //parentセットしてposition、rotation、scaleをローカルにセット
                        cube.transform.SetParent(transform, false);
                        cube.transform.localScale = new Vector3(cubeScale, cubeScale, cubeScale);
                        // Placed in container space first, then reparented with world position
                        // kept. Its local position under the pivot therefore becomes index *
                        // cubeScale - offsetPos, which is the form the twist handlers invert.
                        cube.transform.localPosition = new Vector3(i * cubeScale, j * cubeScale, k * cubeScale);

                        //回転用のオブジェクトにセット
                        cube.transform.SetParent(RotateCubeContainerOuter);

                        //MainCube生成
                        var mainCube = cube.GetComponent<MainCube>();
                        // The indices stored on the cube are what Twist reads from touchCube to
                        // pick a slice.
                        mainCube.x = i;
                        mainCube.y = j;
                        mainCube.z = k;
                        mainCube.SetPlaneDeactive();
                        mainCube.SetDicCubePlane();
                        // Stored at its own indices; later twists overwrite entries as cubes move.
                        arrCube[i, j, k] = mainCube;
                    }
                }
            }
            // Applied after all cubes are children of the pivot, so the whole grid turns together.
            RotateCubeContainerOuter.eulerAngles = defaultRotation;
            isProcessing = false;
        }

        /// <summary>
        /// ランダムでくまを追加する
        /// </summary>
        public void AddAnimal()
        {
            // Places cubeNum copies of one randomly chosen animal on free faces, keeping them out
            // of the same cube and, for the second copy, off a face next to the first one. It
            // retries random cells until all copies are placed, then runs the line check that fits
            // the fever state.
            int x, y, z;
            MainCubePlane cubePlane;

            PLANE planeAtTutoCheck = PLANE.TOP;
            int xAtTutoCheck = -1;
            int yAtTutoCheck = -1;
            int zAtTutoCheck = -1;
            int setNum = 0;
            // One animal index for the whole call; every copy placed below uses it.
            int idxAnimal = MainStatics.animalManager.GetIdxAnimalAtRandom();
            while (true)
            {
                bool next = true;
                //ランダムでリストのキューブ１つをセット
                x = Random.Range(0, cubeNum);
                y = Random.Range(0, cubeNum);
                z = Random.Range(0, cubeNum);

                // Stops the second copy from landing on the cube that holds the first one. The
                // coordinates start at -1, so the first draw is never skipped.
                if (xAtTutoCheck == x && yAtTutoCheck == y && zAtTutoCheck == z) { continue; }

                // Rejects a cube where any face already holds this animal.
                foreach (KeyValuePair<PLANE, MainCubePlane> pair in arrCube[x, y, z].dicCubePlane)
                {
                    if (null != pair.Value.animal && pair.Value.animal.idxAnimal == idxAnimal)
                    {
                        next = false;
                        break;
                    }
                }

                if (!next) { continue; }

                // GetPlaneRandom may return null. When it does, no copy is placed and the loop
                // draws new coordinates.
                cubePlane = arrCube[x, y, z].GetPlaneRandom();
                if (null != cubePlane)
                {
                    // With cubeNum 2, setNum 0 is the first copy: its face and cube are recorded
                    // so that the second copy can be checked against them.
                    if (setNum == cubeNum - 2)
                    {
                        planeAtTutoCheck = cubePlane.GetCurrentPlane(RotateCubeContainerOuter);
                        xAtTutoCheck = x;
                        yAtTutoCheck = y;
                        zAtTutoCheck = z;
                    }
                    else if (setNum == cubeNum - 1)
                    {
                        // The face is read in its current orientation relative to the pivot,
                        // because twists change which face a plane is showing.
                        PLANE cubePlaneRandom = cubePlane.GetCurrentPlane(RotateCubeContainerOuter);
                        if (cubePlaneRandom == planeAtTutoCheck)
                        {
                            switch (cubePlaneRandom)
                            {
                                case PLANE.TOP:
                                case PLANE.BOTTOM:
                                    // Rejects a second copy on the same face one step from the
                                    // first. Example: first at (0,1,0) on TOP, second at (1,1,0)
                                    // on TOP: y matches and |1-0|+|0-0| = 1, so the loop
                                    // continues. The continue applies to the while loop.
                                    if (y == yAtTutoCheck && (Mathf.Abs(x - xAtTutoCheck) + Mathf.Abs(z - zAtTutoCheck) == 1)) { continue; }
                                    break;
                                case PLANE.FRONT:
                                case PLANE.BACK:
                                    if (z == zAtTutoCheck && (Mathf.Abs(x - xAtTutoCheck) + Mathf.Abs(y - yAtTutoCheck) == 1)) { continue; }
                                    break;
                                case PLANE.LEFT:
                                case PLANE.RIGHT:
                                    if (x == xAtTutoCheck && (Mathf.Abs(y - yAtTutoCheck) + Mathf.Abs(z - zAtTutoCheck) == 1)) { continue; }
                                    break;
                            }
                        }
                    }
                    cubePlane.SetAnimal(idxAnimal);
                    setNum++;
                }

                // Ends once cubeNum copies are placed. Rejected draws only repeat the loop.
                if (setNum >= cubeNum) { break; }
            }
            // Balances the increase RandomDone makes before it schedules this call.
            addWaitNum--;
            Sound.PlaySe("addAnimal");
            // Uses the normal matching check unless fever is active and not yet over.
            // OnCompleteTwistTween tests only isFever.
            if (!MainStatics.isFever || MainStatics.isEndFever)
            {
                CheckLinedAnimal();
            }
            else
            {
                CheckLinedAnimalSpecial();
            }
        }

        /// <summary>
        /// Fixed tutorial layout: two animal indices, three faces each, at set cubes. Any existing
        /// animals are not cleared first.
        /// </summary>
        public void SetAnimalFirstForTutorial()
        {
            arrCube[1, 0, 0].SetAnimal(PLANE.RIGHT, 2);
            arrCube[0, 1, 1].SetAnimal(PLANE.TOP, 2);
            arrCube[1, 1, 0].SetAnimal(PLANE.FRONT, 0);
            arrCube[1, 0, 0].SetAnimal(PLANE.BOTTOM, 0);
            arrCube[0, 0, 0].SetAnimal(PLANE.LEFT, 2);
            arrCube[0, 0, 1].SetAnimal(PLANE.BOTTOM, 2);
        }
        public void SetAnimalFirstForLineMode()
        {
            //セット中はブロック
            isProcessing = true;

            int x, y, z, i = 0;

            int[] arrIdxAnimal;
            // Uses the set that may repeat animals when more pairs are needed than there are
            // kinds.
            if (MainStatics.defaultSetPair > MainStatics.defaultSetKind)
            {
                arrIdxAnimal = MainStatics.animalManager.GetIdxAnimalFirstSetDuplication();
            }
            else
            {
                arrIdxAnimal = MainStatics.animalManager.GetIdxAnimalFirstSet();
            }

            // Walks the faces in the order Enum.GetValues returns them, giving every row of a face
            // one animal, until defaultSetPair rows are filled. The layout starts fully lined, and
            // the shuffle below breaks it up.
            foreach (PLANE item in System.Enum.GetValues(typeof(PLANE)))
            {
                switch (item)
                {
                    case PLANE.TOP:
                    case PLANE.BOTTOM:
                        y = 0;
                        if (item == PLANE.TOP)
                        {
                            y = cubeNum - 1;
                        }

                        // Each x row of the top or bottom face gets one index across all z.
                        // Example with 2 cubes and 3 pairs: this face takes entries 0 and 1, the
                        // next face's first row takes entry 2, and then both loops stop.
                        for (x = 0; x < cubeNum; x++)
                        {
                            for (z = 0; z < cubeNum; z++)
                            {
                                arrCube[x, y, z].SetAnimal(item, arrIdxAnimal[i]);
                            }
                            i++;
                            // Stops mid-face once the last pair is used; the check after the
                            // switch then ends the face loop.
                            if (i >= MainStatics.defaultSetPair) { break; }
                        }
                        break;

                    case PLANE.FRONT:
                    case PLANE.BACK:
                        z = 0;
                        if (item == PLANE.BACK)
                        {
                            z = cubeNum - 1;
                        }

                        for (x = 0; x < cubeNum; x++)
                        {
                            for (y = 0; y < cubeNum; y++)
                            {
                                arrCube[x, y, z].SetAnimal(item, arrIdxAnimal[i]);
                            }
                            i++;
                            if (i >= MainStatics.defaultSetPair) { break; }
                        }
                        break;

                    case PLANE.LEFT:
                    case PLANE.RIGHT:
                        x = 0;
                        if (item == PLANE.RIGHT)
                        {
                            x = cubeNum - 1;
                        }

                        for (y = 0; y < cubeNum; y++)
                        {
                            for (z = 0; z < cubeNum; z++)
                            {
                                arrCube[x, y, z].SetAnimal(item, arrIdxAnimal[i]);
                            }
                            i++;
                            if (i >= MainStatics.defaultSetPair) { break; }
                        }
                        break;
                }

                if (i >= MainStatics.defaultSetPair) { break; }
            }

            //変換
            for (int j = 0; j < shuffleNum; j++)
            {
                // A shuffle that leaves a finished line is not counted, so another one runs. The
                // loop ends on a shuffle with no line, so the final layout starts with no lines.
                if (ShuffleCube()) { j--; }
            }

            //解放
            isProcessing = false;
        }

        /// <summary>
        /// キューブをシャッフルする
        /// </summary>
        private bool ShuffleCube()
        {
            // Set here and cleared by OnCompleteShuffle within this same call.
            isTwisting = true;
            // Random.Range with int arguments excludes the upper bound: type is 0 to 2 (X, Y, Z
            // slice), line is 0 to cubeNum - 1, and dir is 1 or -1.
            int type = Random.Range(0, 3);
            int dir = Random.Range(0, 2) == 0 ? 1 : -1;
            int line = Random.Range(0, cubeNum);
            switch (type)
            {
                case 0:
                    for (int j = 0; j < cubeNum; j++)
                    {
                        for (int k = 0; k < cubeNum; k++)
                        {
                            // Moves the slice at x = line under the inner pivot so that turning
                            // the pivot turns only these cubes.
                            arrCube[line, j, k].transform.SetParent(RotateCubeContainerInner);
                            listTwistCube.Add(arrCube[line, j, k]);
                        }
                    }
                    // Turns at once, with no tween, 90 degrees about the pivot's own axis; its
                    // local rotation was identity before, so the result is exactly a quarter turn.
                    RotateCubeContainerInner.Rotate(90 * dir, 0, 0);
                    break;

                case 1:
                    for (int i = 0; i < cubeNum; i++)
                    {
                        for (int k = 0; k < cubeNum; k++)
                        {
                            arrCube[i, line, k].transform.SetParent(RotateCubeContainerInner);
                            listTwistCube.Add(arrCube[i, line, k]);
                        }
                    }
                    RotateCubeContainerInner.Rotate(0, 90 * dir, 0);
                    break;

                case 2:
                    for (int i = 0; i < cubeNum; i++)
                    {
                        for (int j = 0; j < cubeNum; j++)
                        {
                            arrCube[i, j, line].transform.SetParent(RotateCubeContainerInner);
                            listTwistCube.Add(arrCube[i, j, line]);
                        }
                    }
                    RotateCubeContainerInner.Rotate(0, 0, 90 * dir);
                    break;
            }
            // Runs the same re-indexing as a finished twist, but only reports whether a line
            // exists; nothing is scored or removed.
            return OnCompleteShuffle();
        }

        //チュートリアル---------------------------------------
        public void SetTwistLimited(string _fixedPos, int _dir, int _line)
        {
            // Restricts the next accepted twist to this axis, direction and slice index. Twist
            // clears the limit once a twist passes it.
            limitedFixedPos = _fixedPos;
            limitedDir = _dir;
            limitedLine = _line;
        }

        public void ResetTwistLimited()
        {
            // Removes the twist limit; the empty axis name is what Twist tests for.
            limitedFixedPos = string.Empty;
            limitedDir = 0;
            limitedLine = -1;
        }

        /// <summary>
        /// 指定の方向にキューブを回転
        /// </summary>
        private void Twist(string _fixedPos, int _dir = 1)
        {
            // With a limit set, any swipe whose axis, direction or slice differs from it is
            // ignored, and the limit stays for the next swipe.
            if (limitedFixedPos != string.Empty)
            {
                if (!(_fixedPos == limitedFixedPos && limitedDir == _dir)) { return; }
                switch (limitedFixedPos)
                {
                    // Compares the touched cube's index on the limited axis with the required
                    // slice. touchCube must be set, by a press or by TouchCubeAuto.
                    case "X": if (touchCube.x != limitedLine) { return; } break;
                    case "Y": if (touchCube.y != limitedLine) { return; } break;
                    case "Z": if (touchCube.z != limitedLine) { return; } break;
                }
            }
            //回転中はキューブ列を選択できないように
            isTwisting = true;
            // From here the twist is committed: isTwisting is already set, and the handler that
            // clears it runs when the tween ends.
            Sound.PlaySe("cubeTwist");

            //ゴール見た目出す
            GameObject effect = Instantiate(rollObj);
            // Reads the marker, so guide must still exist. In Update it is destroyed this frame,
            // and TwistAuto destroys it only after this call.
            effect.transform.position = guide.transform.position;
            effect.transform.rotation = guide.transform.rotation;
            effect.transform.parent = guide.transform.parent;

            switch (_fixedPos)
            {
                case "X":
                    // Collects every cube sharing the touched cube's x, which is the slice that
                    // turns about X.
                    for (int j = 0; j < cubeNum; j++)
                    {
                        for (int k = 0; k < cubeNum; k++)
                        {
                            arrCube[touchCube.x, j, k].transform.SetParent(RotateCubeContainerInner);
                            listTwistCube.Add(arrCube[touchCube.x, j, k]);
                        }
                    }
                    // Tweens the slice pivot's local rotation to ±90 degrees over 0.2 seconds.
                    // When the tween ends, iTween calls OnCompleteTwistTween on this object by
                    // name, so renaming that method breaks the twist finish.
                    iTween.RotateTo(RotateCubeContainerInner.gameObject, iTween.Hash("x", 90 * _dir, "time", 0.2f, "islocal", true, "oncomplete", "OnCompleteTwistTween", "onCompletetarget", gameObject, "easetype", "linear"));
                    break;
                case "Y":
                    for (int i = 0; i < cubeNum; i++)
                    {
                        for (int k = 0; k < cubeNum; k++)
                        {
                            arrCube[i, touchCube.y, k].transform.SetParent(RotateCubeContainerInner);
                            listTwistCube.Add(arrCube[i, touchCube.y, k]);
                        }
                    }
                    iTween.RotateTo(RotateCubeContainerInner.gameObject, iTween.Hash("y", 90 * _dir, "time", 0.2f, "islocal", true, "oncomplete", "OnCompleteTwistTween", "onCompletetarget", gameObject, "easetype", "linear"));
                    break;
                case "Z":
                    for (int i = 0; i < cubeNum; i++)
                    {
                        for (int j = 0; j < cubeNum; j++)
                        {
                            arrCube[i, j, touchCube.z].transform.SetParent(RotateCubeContainerInner);
                            listTwistCube.Add(arrCube[i, j, touchCube.z]);
                        }
                    }
                    iTween.RotateTo(RotateCubeContainerInner.gameObject, iTween.Hash("z", 90 * _dir, "time", 0.2f, "islocal", true, "oncomplete", "OnCompleteTwistTween", "onCompletetarget", gameObject, "easetype", "linear"));
                    break;
            }
            // Clears the limit once the twist starts, so each SetTwistLimited call covers one
            // twist.
            ResetTwistLimited();

            // Blocks Update right after a twist; this class never sets it back to false.
            isLock = true;
            // SWIPE_2 advances the tutorial, and the three waiting steps close the explanation
            // panel. Other steps make no mainManager call.
            switch (MainStatics.tutorialStep)
            {
                case Tutorial.SWIPE_2: mainManager.StepNextForce(); break;
                case Tutorial.SWIPE_WAIT:
                case Tutorial.MAGIC_TIME_SWIPE:
                case Tutorial.MAGIC_TIME_EX: mainManager.CloseExplain(); break;
            }
        }

        /// <summary>
        /// 親子付けを解除し、各キューブの情報を初期化
        /// </summary>
        private void OnCompleteTwistTween()
        {
            //親子付けを解除
            foreach (MainCube item in listTwistCube)
            {
                // Reparents first, so the local position read below is in pivot space and already
                // includes the quarter turn.
                item.transform.SetParent(RotateCubeContainerOuter);

                //キューブのxyzを再設定
                item.x = Mathf.RoundToInt(item.transform.localPosition.x + offsetPos);
                // Inverts the layout offset. Example with 2 cubes: a local position of (0.5, -0.5,
                // 0.5) becomes indices (1, 0, 1). Rounding absorbs the float error left by the
                // rotation.
                item.y = Mathf.RoundToInt(item.transform.localPosition.y + offsetPos);
                item.z = Mathf.RoundToInt(item.transform.localPosition.z + offsetPos);

                //名前も変更
                item.name = item.x.ToString() + "_" + item.y.ToString() + "_" + item.z.ToString();

                //arrCubeの再設定
                arrCube[item.x, item.y, item.z] = item;

                //dicCubePlaneの再設定
                arrCube[item.x, item.y, item.z].SetDicCubePlane();
            }
            // Emptied so the next twist collects only its own slice.
            listTwistCube.Clear();
            // Reset only after the cubes have left it; doing this earlier would carry them back
            // through the quarter turn.
            RotateCubeContainerInner.localRotation = Quaternion.identity;

            // Checks the new layout straight after the re-index. Twist already set isLock, so new
            // input waits regardless of the result.
            if (!MainStatics.isFever)
            {
                CheckLinedAnimal();
            }
            else
            {
                CheckLinedAnimalSpecial();
            }
            // Cleared last, so Update cannot start a new twist while the check above runs.
            isTwisting = false;
        }

        /// <summary>
        /// 親子付けを解除し、各キューブの情報を初期化
        /// </summary>
        private bool OnCompleteShuffle()
        {
            //親子付けを解除
            foreach (MainCube item in listTwistCube)
            {
                // Same re-indexing as after a tween. It must finish before the check, because the
                // check reads arrCube and dicCubePlane.
                item.transform.SetParent(RotateCubeContainerOuter);

                //キューブのxyzを再設定
                item.x = Mathf.RoundToInt(item.transform.localPosition.x + offsetPos);
                item.y = Mathf.RoundToInt(item.transform.localPosition.y + offsetPos);
                item.z = Mathf.RoundToInt(item.transform.localPosition.z + offsetPos);

                //名前も変更
                item.name = item.x.ToString() + "_" + item.y.ToString() + "_" + item.z.ToString();

                //arrCubeの再設定
                arrCube[item.x, item.y, item.z] = item;

                //dicCubePlaneの再設定
                arrCube[item.x, item.y, item.z].SetDicCubePlane();
            }
            listTwistCube.Clear();
            // Reset once the slice has been handed back, so the next shuffle's Rotate starts from
            // identity.
            RotateCubeContainerInner.localRotation = Quaternion.identity;

            // Passes false so lines are only detected. The return value lets
            // SetAnimalFirstForLineMode reject this shuffle.
            bool check = CheckLinedAnimal(false);
            isTwisting = false;

            return check;
        }

        /// <summary>
        /// 隣接しているくまをチェックして削除（通常用）
        /// </summary>
        private bool CheckLinedAnimal(bool isExec = true)
        {
            // Scans every face for full rows of the same animal: first along one axis, then across
            // it, skipping cells already in a found row. With isExec true it scores and removes
            // the rows and schedules refills; it returns whether any row was found.
            isChecking = true;
            foreach (PLANE plane in System.Enum.GetValues(typeof(PLANE)))
            {
                // Holds the planes of the row being walked. A row counts only when the walk
                // reaches the last cell without breaking.
                MainCubePlane[] arrCubePlance = new MainCubePlane[cubeNum];
                switch (plane)
                {
                    case PLANE.TOP:
                    case PLANE.BOTTOM:
                        int y_ = 0;
                        if (plane == PLANE.TOP)
                        {
                            y_ = cubeNum - 1;
                        }

                        for (int z = 0; z < cubeNum; z++)
                        {
                            int x = 0;

                            for (; x < cubeNum; x++)
                            {
                                // The first cell is always taken. Each later cell needs an animal
                                // equal to the previous cell's, and an empty first cell fails at
                                // the second step. Example: idx 4 and 4 pass; 4 and an empty cell
                                // break.
                                if (x == 0 || (arrCube[x, y_, z].dicCubePlane[plane].animal != null && arrCubePlance[x - 1].animal != null &&
                                    arrCubePlance[x - 1].animal.idxAnimal == arrCube[x, y_, z].dicCubePlane[plane].animal.idxAnimal))
                                {
                                    arrCubePlance[x] = arrCube[x, y_, z].dicCubePlane[plane];
                                }
                                else
                                {
                                    break;
                                }

                                // The walk reached the end of the row, so every cell matched the
                                // first one.
                                if (x >= cubeNum - 1)
                                {
                                    for (int m = 0; m < cubeNum; m++)
                                    {
                                        // Guards against duplicates, so a plane found on more than
                                        // one pass is processed once.
                                        if (!listDoneCubePlane.Contains(arrCubePlance[m]))
                                        {
                                            listDoneCubePlane.Add(arrCubePlance[m]);
                                        }
                                    }
                                }
                            }
                        }

                        // Fresh array for the cross pass. Within this pass it is not cleared
                        // between rows, but each walk overwrites from index 0 before reading.
                        arrCubePlance = new MainCubePlane[cubeNum];

                        for (int x = 0; x < cubeNum; x++)
                        {
                            int z = 0;

                            for (; z < cubeNum; z++)
                            {
                                // Any cell already taken by a row on the first pass ends this
                                // walk. A cell is never part of lines in both directions of the
                                // same face.
                                if (listDoneCubePlane.Contains(arrCube[x, y_, z].dicCubePlane[plane])) { break; }
                                if (z == 0 || (arrCube[x, y_, z].dicCubePlane[plane].animal != null && arrCubePlance[z - 1].animal != null &&
                                    arrCubePlance[z - 1].animal.idxAnimal == arrCube[x, y_, z].dicCubePlane[plane].animal.idxAnimal))
                                {
                                    arrCubePlance[z] = arrCube[x, y_, z].dicCubePlane[plane];
                                }
                                else
                                {
                                    break;
                                }
                                if (z >= cubeNum - 1)
                                {
                                    for (int m = 0; m < cubeNum; m++)
                                    {
                                        if (!listDoneCubePlane.Contains(arrCubePlance[m]))
                                        {
                                            listDoneCubePlane.Add(arrCubePlance[m]);
                                        }
                                    }
                                }
                            }
                        }
                        break;

                    case PLANE.FRONT:
                    case PLANE.BACK:
                        // Front and back use the same two passes: columns along y for each x, then
                        // rows along x for each y.
                        int z_ = 0;
                        if (plane == PLANE.BACK)
                        {
                            z_ = cubeNum - 1;
                        }

                        for (int x = 0; x < cubeNum; x++)
                        {
                            int y = 0;

                            for (; y < cubeNum; y++)
                            {
                                if (y == 0 || (arrCube[x, y, z_].dicCubePlane[plane].animal != null && arrCubePlance[y - 1].animal != null &&
                                  arrCubePlance[y - 1].animal.idxAnimal == arrCube[x, y, z_].dicCubePlane[plane].animal.idxAnimal))
                                {
                                    arrCubePlance[y] = arrCube[x, y, z_].dicCubePlane[plane];
                                }
                                else
                                {
                                    break;
                                }

                                if (y >= cubeNum - 1)
                                {
                                    for (int m = 0; m < cubeNum; m++)
                                    {
                                        if (!listDoneCubePlane.Contains(arrCubePlance[m]))
                                        {
                                            listDoneCubePlane.Add(arrCubePlance[m]);
                                        }
                                    }
                                }
                            }
                        }

                        arrCubePlance = new MainCubePlane[cubeNum];

                        for (int y = 0; y < cubeNum; y++)
                        {
                            int x = 0;
                            for (; x < cubeNum; x++)
                            {
                                if (listDoneCubePlane.Contains(arrCube[x, y, z_].dicCubePlane[plane])) { break; }
                                if (x == 0 || (arrCube[x, y, z_].dicCubePlane[plane].animal != null && arrCubePlance[x - 1].animal != null &&
                                  arrCubePlance[x - 1].animal.idxAnimal == arrCube[x, y, z_].dicCubePlane[plane].animal.idxAnimal))
                                {
                                    arrCubePlance[x] = arrCube[x, y, z_].dicCubePlane[plane];
                                }
                                else
                                {
                                    break;
                                }

                                if (x >= cubeNum - 1)
                                {
                                    for (int m = 0; m < cubeNum; m++)
                                    {
                                        if (!listDoneCubePlane.Contains(arrCubePlance[m]))
                                        {
                                            listDoneCubePlane.Add(arrCubePlance[m]);
                                        }
                                    }
                                }
                            }
                        }
                        break;

                    case PLANE.LEFT:
                    case PLANE.RIGHT:
                        // Left and right use the same two passes: along y for each z, then along z
                        // for each y.
                        int x_ = 0;
                        if (plane == PLANE.RIGHT)
                        {
                            x_ = cubeNum - 1;
                        }

                        for (int z = 0; z < cubeNum; z++)
                        {
                            int y = 0;

                            for (; y < cubeNum; y++)
                            {
                                if (y == 0 || (arrCube[x_, y, z].dicCubePlane[plane].animal != null && arrCubePlance[y - 1].animal != null &&
                                 arrCubePlance[y - 1].animal.idxAnimal == arrCube[x_, y, z].dicCubePlane[plane].animal.idxAnimal))
                                {
                                    arrCubePlance[y] = arrCube[x_, y, z].dicCubePlane[plane];
                                }
                                else
                                {
                                    break;
                                }

                                if (y >= cubeNum - 1)
                                {
                                    for (int m = 0; m < cubeNum; m++)
                                    {
                                        if (!listDoneCubePlane.Contains(arrCubePlance[m]))
                                        {
                                            listDoneCubePlane.Add(arrCubePlance[m]);
                                        }
                                    }
                                }
                            }
                        }

                        arrCubePlance = new MainCubePlane[cubeNum];

                        for (int y = 0; y < cubeNum; y++)
                        {
                            int z = 0;

                            for (; z < cubeNum; z++)
                            {
                                if (listDoneCubePlane.Contains(arrCube[x_, y, z].dicCubePlane[plane])) { break; }
                                if (z == 0 || (arrCube[x_, y, z].dicCubePlane[plane].animal != null && arrCubePlance[z - 1].animal != null &&
                                  arrCubePlance[z - 1].animal.idxAnimal == arrCube[x_, y, z].dicCubePlane[plane].animal.idxAnimal))
                                {
                                    arrCubePlance[z] = arrCube[x_, y, z].dicCubePlane[plane];
                                }
                                else
                                {
                                    break;
                                }

                                if (z >= cubeNum - 1)
                                {
                                    for (int m = 0; m < cubeNum; m++)
                                    {
                                        if (!listDoneCubePlane.Contains(arrCubePlance[m]))
                                        {
                                            listDoneCubePlane.Add(arrCubePlance[m]);
                                        }
                                    }
                                }
                            }
                        }
                        break;
                }
            }

            bool isReturn = false;
            // True means at least one full row was found; that is also what shuffles test for.
            if (listDoneCubePlane.Count > 0)
            {
                isReturn = true;

                int lengthAdd = 0;
                // Detection only when isExec is false: nothing is scored or removed and no refill
                // is scheduled, but the list is still cleared below.
                if (isExec)
                {
                    listDoneIdxAnimal.Clear();
                    foreach (MainCubePlane item in listDoneCubePlane)
                    {
                        // Toggles by animal index: the first plane with an index prepares one
                        // score box and one refill, and the second removes the index again.
                        // Example with 2 cubes: a row of idx 3 counts once; two separate rows of
                        // idx 3 count twice.
                        if (!listDoneIdxAnimal.Contains(item.animal.idxAnimal))
                        {
                            MainStatics.scoreManager.SetBoxPrepare(item.animal);
                            listDoneIdxAnimal.Add(item.animal.idxAnimal);
                            lengthAdd++;
                        }
                        else
                        {
                            int idxLength = listDoneIdxAnimal.IndexOf(item.animal.idxAnimal);
                            listDoneIdxAnimal.RemoveAt(idxLength);
                        }
                        Sound.PlaySe("done");
                        // Removes the animal from the face; the false argument differs from the
                        // true passed by the debug and skill removals.
                        item.DoneAnimal(false);
                    }
                    // Runs the score boxes once, after every plane has been prepared.
                    MainStatics.scoreManager.SetBoxExec(false);
                }
                listDoneCubePlane.Clear();

                // Schedules one delayed refill per counted pair. Each Invoke is separate, so
                // several calls run half a second later.
                for (int i = 0; i < lengthAdd; i++)
                {
                    Invoke("AddAnimalForTutorial", 0.5f);
                }
            }
            isChecking = false;
            return isReturn;
        }

        /// <summary>
        /// 隣接しているくまをチェックして削除(２色フィーバー用)
        /// </summary>
        private bool CheckLinedAnimalSpecial(bool isExec = true)
        {
            // Fever variant of the line check: the same scan, but a row needs only that every cell
            // holds some animal, of any kind. Every plane found counts toward scoring.
            isChecking = true;
            foreach (PLANE plane in System.Enum.GetValues(typeof(PLANE)))
            {
                MainCubePlane[] arrCubePlance = new MainCubePlane[cubeNum];
                switch (plane)
                {
                    case PLANE.TOP:
                    case PLANE.BOTTOM:
                        int y_ = 0;
                        if (plane == PLANE.TOP)
                        {
                            y_ = cubeNum - 1;
                        }

                        for (int z = 0; z < cubeNum; z++)
                        {
                            int x = 0;

                            for (; x < cubeNum; x++)
                            {
                                // Only emptiness breaks the walk here. Example: idx 2 next to idx
                                // 5 still makes a row.
                                if (x == 0 || (arrCube[x, y_, z].dicCubePlane[plane].animal != null && arrCubePlance[x - 1].animal != null))
                                {
                                    arrCubePlance[x] = arrCube[x, y_, z].dicCubePlane[plane];
                                }
                                else
                                {
                                    break;
                                }

                                if (x >= cubeNum - 1)
                                {
                                    for (int m = 0; m < cubeNum; m++)
                                    {
                                        if (!listDoneCubePlane.Contains(arrCubePlance[m]))
                                        {
                                            listDoneCubePlane.Add(arrCubePlance[m]);
                                        }
                                    }
                                }
                            }
                        }

                        arrCubePlance = new MainCubePlane[cubeNum];

                        for (int x = 0; x < cubeNum; x++)
                        {
                            int z = 0;

                            for (; z < cubeNum; z++)
                            {
                                // Same rule as the normal check: cells in a first-pass row end the
                                // cross walk.
                                if (listDoneCubePlane.Contains(arrCube[x, y_, z].dicCubePlane[plane])) { break; }
                                if (z == 0 || (arrCube[x, y_, z].dicCubePlane[plane].animal != null && arrCubePlance[z - 1].animal != null))
                                {
                                    arrCubePlance[z] = arrCube[x, y_, z].dicCubePlane[plane];
                                }
                                else
                                {
                                    break;
                                }
                                if (z >= cubeNum - 1)
                                {
                                    for (int m = 0; m < cubeNum; m++)
                                    {
                                        if (!listDoneCubePlane.Contains(arrCubePlance[m]))
                                        {
                                            listDoneCubePlane.Add(arrCubePlance[m]);
                                        }
                                    }
                                }
                            }
                        }
                        break;

                    case PLANE.FRONT:
                    case PLANE.BACK:
                        int z_ = 0;
                        if (plane == PLANE.BACK)
                        {
                            z_ = cubeNum - 1;
                        }

                        for (int x = 0; x < cubeNum; x++)
                        {
                            int y = 0;

                            for (; y < cubeNum; y++)
                            {
                                if (y == 0 || (arrCube[x, y, z_].dicCubePlane[plane].animal != null && arrCubePlance[y - 1].animal != null))
                                {
                                    arrCubePlance[y] = arrCube[x, y, z_].dicCubePlane[plane];
                                }
                                else
                                {
                                    break;
                                }

                                if (y >= cubeNum - 1)
                                {
                                    for (int m = 0; m < cubeNum; m++)
                                    {
                                        if (!listDoneCubePlane.Contains(arrCubePlance[m]))
                                        {
                                            listDoneCubePlane.Add(arrCubePlance[m]);
                                        }
                                    }
                                }
                            }
                        }

                        arrCubePlance = new MainCubePlane[cubeNum];

                        for (int y = 0; y < cubeNum; y++)
                        {
                            int x = 0;
                            for (; x < cubeNum; x++)
                            {
                                if (listDoneCubePlane.Contains(arrCube[x, y, z_].dicCubePlane[plane])) { break; }
                                if (x == 0 || (arrCube[x, y, z_].dicCubePlane[plane].animal != null && arrCubePlance[x - 1].animal != null))
                                {
                                    arrCubePlance[x] = arrCube[x, y, z_].dicCubePlane[plane];
                                }
                                else
                                {
                                    break;
                                }

                                if (x >= cubeNum - 1)
                                {
                                    for (int m = 0; m < cubeNum; m++)
                                    {
                                        if (!listDoneCubePlane.Contains(arrCubePlance[m]))
                                        {
                                            listDoneCubePlane.Add(arrCubePlance[m]);
                                        }
                                    }
                                }
                            }
                        }
                        break;

                    case PLANE.LEFT:
                    case PLANE.RIGHT:
                        int x_ = 0;
                        if (plane == PLANE.RIGHT)
                        {
                            x_ = cubeNum - 1;
                        }

                        for (int z = 0; z < cubeNum; z++)
                        {
                            int y = 0;

                            for (; y < cubeNum; y++)
                            {
                                if (y == 0 || (arrCube[x_, y, z].dicCubePlane[plane].animal != null && arrCubePlance[y - 1].animal != null))
                                {
                                    arrCubePlance[y] = arrCube[x_, y, z].dicCubePlane[plane];
                                }
                                else
                                {
                                    break;
                                }

                                if (y >= cubeNum - 1)
                                {
                                    for (int m = 0; m < cubeNum; m++)
                                    {
                                        if (!listDoneCubePlane.Contains(arrCubePlance[m]))
                                        {
                                            listDoneCubePlane.Add(arrCubePlance[m]);
                                        }
                                    }
                                }
                            }
                        }

                        arrCubePlance = new MainCubePlane[cubeNum];

                        for (int y = 0; y < cubeNum; y++)
                        {
                            int z = 0;

                            for (; z < cubeNum; z++)
                            {
                                if (listDoneCubePlane.Contains(arrCube[x_, y, z].dicCubePlane[plane])) { break; }
                                if (z == 0 || (arrCube[x_, y, z].dicCubePlane[plane].animal != null && arrCubePlance[z - 1].animal != null))
                                {
                                    arrCubePlance[z] = arrCube[x_, y, z].dicCubePlane[plane];
                                }
                                else
                                {
                                    break;
                                }

                                if (z >= cubeNum - 1)
                                {
                                    for (int m = 0; m < cubeNum; m++)
                                    {
                                        if (!listDoneCubePlane.Contains(arrCubePlance[m]))
                                        {
                                            listDoneCubePlane.Add(arrCubePlance[m]);
                                        }
                                    }
                                }
                            }
                        }
                        break;
                }
            }

            bool isReturn = false;
            if (listDoneCubePlane.Count > 0)
            {
                isReturn = true;

                int lengthAdd = 0;
                if (isExec)
                {
                    listDoneIdxAnimal.Clear();
                    foreach (MainCubePlane item in listDoneCubePlane)
                    {
                        // No pairing by index here: every plane prepares its own score box and
                        // adds one to lengthAdd.
                        MainStatics.scoreManager.SetBoxPrepare(item.animal);
                        listDoneIdxAnimal.Add(item.animal.idxAnimal);
                        lengthAdd++;
                        Sound.PlaySe("done");
                        item.DoneAnimal(false);
                    }
                    MainStatics.scoreManager.SetBoxExec(false);
                }
                listDoneCubePlane.Clear();

                // Integer division gives one refill per two removed planes. Example: one 2-cell
                // row gives 1, and three planes would also give 1.
                for (int i = 0; i < lengthAdd / 2; i++)
                {
                    Invoke("AddAnimalForTutorial", 0.5f);
                }
            }
            isChecking = false;
            return isReturn;
        }
        /// <summary>
        /// ランダムでくまアニメを指定の数消す（デバッグ用）
        /// </summary>
        public void RandomDone(int _doneNum)
        {
            // Debug removal of _doneNum random animals, each with one other animal sharing its
            // index, followed by delayed AddAnimal refills.
            int lengthAdd = 0;
            for (int i = 0; i < _doneNum; i++)
            {
                // Indexes listAnimalOnCube directly, so the list must hold at least one animal on
                // every pass.
                int idxRondom = Random.Range(0, MainStatics.animalManager.listAnimalOnCube.Count);
                MainAnimal animal = MainStatics.animalManager.listAnimalOnCube[idxRondom];
                int idxAnimal = animal.idxAnimal;
                MainStatics.scoreManager.SetBoxPrepare(animal);
                Sound.PlaySe("done");
                // The message goes to the animal's parent, the face plane, with true.
                animal.transform.parent.SendMessage("DoneAnimal", true);

                //被ってたら消す（デバッグのみ使用なのでとりあえずこれで・・・）
                foreach (MainAnimal item in MainStatics.animalManager.listAnimalOnCube)
                {
                    // Removes the first animal in the list with the same index. Only the first
                    // match is taken, and the loop stops there.
                    if (item.idxAnimal == idxAnimal)
                    {
                        Sound.PlaySe("done");
                        item.transform.parent.SendMessage("DoneAnimal", true);
                        break;
                    }
                }
                lengthAdd++;
            }
            MainStatics.scoreManager.SetBoxExec(true);

            // Raises addWaitNum once per scheduled AddAnimal so that each call's decrease is
            // balanced.
            for (int i = 0; i < lengthAdd; i++)
            {
                addWaitNum++;
                Invoke("AddAnimal", 0.5f);
            }
        }

        /// <summary>
        /// Scripted form of a press: picks the cube and face by index and spawns the marker there,
        /// the way Update does after a raycast hit. It must run before TwistAuto.
        /// </summary>
        public void TouchCubeAuto(int _x, int _y, int _z, PLANE _plane)
        {
            touchCube = arrCube[_x, _y, _z];
            guide = Instantiate(guideObj);
            guide.transform.position = touchCube.dicCubePlane[_plane].transform.position;
            guide.transform.rotation = touchCube.dicCubePlane[_plane].transform.rotation;
            guide.transform.parent = touchCube.dicCubePlane[_plane].transform;
        }

        /// <summary>
        /// Runs Twist as if released, then removes the marker and clears the press. If the tutorial
        /// limit rejects the twist, the marker and press are still cleared.
        /// </summary>
        public void TwistAuto(string _fixedPos, int _dir = 1)
        {
            Twist(_fixedPos, _dir);
            Destroy(guide);
            touchCube = null;
        }

        public void AddAnimalForTutorial()
        {
            MainCubePlane cubePlane;
            // Takes the next scripted placement; idxAddAnimals must be below addAnimals.Length.
            DataAddAnimal dataAddAnimal = addAnimals[idxAddAnimals];
            for (int i = 0; i < 2; i++)
            {
                // Sets the animal on two fixed faces taken from the entry, whatever they already
                // hold.
                cubePlane = arrCube[dataAddAnimal.x[i], dataAddAnimal.y[i], dataAddAnimal.z[i]].dicCubePlane[dataAddAnimal.plane[i]];
                cubePlane.SetAnimal(dataAddAnimal.idxAnimal);
            }
            // Advances so the next refill uses the next entry, in the order listed in the
            // Inspector.
            idxAddAnimals++;
            Sound.PlaySe("addAnimal");
        }
        /// <summary>
        /// Skill removal for the tutorial: removes the first animal whose index is
        /// idxAnimalAtSkillDone, plus one more with that index, then schedules one scripted refill.
        /// </summary>
        public void RandomDoneForTutorial()
        {
            //消すくまを指定
            int i = 0;
            foreach (MainAnimal item in MainStatics.animalManager.listAnimalOnCube)
            {
                // Stops at the first match. With no match, i ends equal to the list count.
                if (item.idxAnimal == idxAnimalAtSkillDone) { break; }
                i++;
            }
            // Needs a matching animal; without one, i equals the count and this index is out of
            // range.
            MainAnimal animal = MainStatics.animalManager.listAnimalOnCube[i];

            int idxAnimal = animal.idxAnimal;
            MainStatics.scoreManager.SetBoxPrepare(animal);
            Sound.PlaySe("done");
            animal.transform.parent.SendMessage("DoneAnimal", true);

            //被ってたら消す（デバッグのみ使用なのでとりあえずこれで・・・）
            foreach (MainAnimal item in MainStatics.animalManager.listAnimalOnCube)
            {
                if (item.idxAnimal == idxAnimal)
                {
                    Sound.PlaySe("done");
                    item.transform.parent.SendMessage("DoneAnimal", true);
                    break;
                }
            }
            // Runs the prepared score box once, after both removals.
            MainStatics.scoreManager.SetBoxExec(true);

            //一つ消したら一つ追加
            Invoke("AddAnimalForTutorial", 0.5f);
        }
        /// <summary>
        /// Removes the first num animals in the list, or all of them when num is 0, then schedules
        /// one scripted refill for every two removed.
        /// </summary>
        public void RandomDoneByNum(int num = 0)
        {
            //再配置させるための準備
            int lengthAdd = 0;

            int INDEX_LAST;
            // Zero means every animal currently on the cube.
            if (num == 0)
            {
                INDEX_LAST = MainStatics.animalManager.listAnimalOnCube.Count;
            }
            else
            {
                INDEX_LAST = num;
            }

            //くまを消す
            MainAnimal animal;
            // Walks from the highest index down, so indices below the current one stay valid even
            // if an entry is removed from the list.
            for (int i = INDEX_LAST - 1; i >= 0; i--)
            {
                animal = MainStatics.animalManager.listAnimalOnCube[i];
                MainStatics.scoreManager.SetBoxPrepare(animal);
                Sound.PlaySe("done");
                animal.transform.parent.SendMessage("DoneAnimal", true);
                lengthAdd++;
            }
            MainStatics.scoreManager.SetBoxExec(true);

            //指定数を再配置させる（遅延）
            for (int i = 0; i < lengthAdd / 2; i++)
            {
                // One refill per two removed animals by integer division. Example: 5 removed gives
                // 2 refills.
                Invoke("AddAnimalForTutorial", 0.5f);
            }
        }
    }
}
