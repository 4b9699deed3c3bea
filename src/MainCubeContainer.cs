/*
 * Runs an N×N×N cube (cubeNum cubes per edge) whose face tiles carry animals. Mouse gestures
 * either turn the whole cube or give one slice a quarter turn. Update finds the touched cube by
 * raycast and picks a slice axis from the drag direction, then hands off to Twist. When the tween
 * ends, OnCompleteTwistTween rebuilds the arrCube grid from positions and runs a line check. The
 * checks gather finished rows in listDoneCubePlane, pass them to the score manager, and schedule
 * AddAnimal by name to refill the cube. isTwisting and isChecking block new gestures, and MakeCube
 * must run before anything that reads arrCube or the x_y_z cube names.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

/// <summary>
/// Uses two pivots. RotateCubeContainerOuter holds every cube and turns as a whole.
/// RotateCubeContainerInner briefly holds the one slice being twisted and is reset to identity
/// after each turn. Outside a turn, arrCube[x,y,z] is the cube at that slot inside Outer, and that
/// cube's x, y, z fields and name repeat the same slot.
/// </summary>
public class MainCubeContainer : MonoBehaviour
{
    public GameObject objCube;
    /// <summary>
    /// Range(2, 2) pins the Inspector value to 2, but Start replaces it with GlobalManager.cubeNum
    /// whenever that is not -1. Every array and loop below is sized from the value Start leaves.
    /// </summary>
    [Tooltip("現状2しか対応していない"), Range(2, 2)] public int cubeNum = 2;
    /// <summary>
    /// Number of shuffle moves SetAnimalFirstForLineMode counts; a move that leaves a finished line
    /// is repeated and not counted.
    /// </summary>
    public int shuffleNum = 20;
    public Transform RotateCubeContainerOuter;
    public Transform RotateCubeContainerInner;
    /// <summary>
    /// Euler angles MakeCube and ResetRotation give Outer, setting the starting view of the cube.
    /// </summary>
    public Vector3 defaultRotation = new Vector3(-30, 45, -30);
    /// <summary>
    /// Scales the raw mouse axis values into degrees per frame when Update turns the whole cube.
    /// </summary>
    public float cameraMoveSpeed = 5;
    public float delayCheckLined = 1.5f;
    [NonSerialized] public bool isProcessing = false;
    /// <summary>
    /// Edge length of one cube, used for the spacing in MakeCube and for offsetPos in Start.
    /// </summary>
    [NonSerialized] public float cubeScale = 1;
    [NonSerialized] public MainCube[,,] arrCube;
    [NonSerialized] public bool isLock = true; //チュートリアルでもう一度動かせるようになるまでプレイヤーの操作を受け付けないようにする

    /// <summary>
    /// Half the grid span, (cubeNum - 1) * cubeScale / 2; with cubeNum 2 and cubeScale 1 it is 0.5.
    /// Adding it to a cube's local position inside Outer turns -0.5 and +0.5 into the indices 0 and
    /// 1.
    /// </summary>
    private float offsetPos;
    /// <summary>
    /// Single-bit mask for the Plane layer, so the press raycast hits face tiles only.
    /// </summary>
    private LayerMask layerMask;
    /// <summary>
    /// Screen position where the current press began; the drag direction at release is measured
    /// from here.
    /// </summary>
    private Vector3 touchPos;
    /// <summary>
    /// Cube under the press that began the current gesture, or null. Non-null means a release will
    /// try a twist; null lets a held drag turn the whole cube.
    /// </summary>
    private MainCube touchCube;
    /// <summary>
    /// Tile that was hit; its up vector decides which face of Outer the gesture is on.
    /// </summary>
    private Transform transTouchedCubePlane;
    /// <summary>
    /// True from the start of a twist or shuffle move until its completion handler has rebuilt
    /// arrCube; Update ignores input meanwhile.
    /// </summary>
    private bool isTwisting = false;
    private bool isChecking = false;
    /// <summary>
    /// Whether a press that misses every tile may drag the whole cube; set through
    /// SetIsCubeRotation.
    /// </summary>
    private bool isCubeRotation = false;
    /// <summary>
    /// Highlight on the pressed tile. At most one exists, because a new press, a release or a lock
    /// destroys the old one.
    /// </summary>
    private GameObject guide = null;
    public GameObject guideObj;
    public GameObject rollObj;
    Ray ray = new Ray();
    RaycastHit raycastHit = new RaycastHit();
    /// <summary>
    /// Cubes parented to Inner for the turn in progress; each completion handler moves them back to
    /// Outer and empties the list.
    /// </summary>
    List<MainCube> listTwistCube = new List<MainCube>();
    /// <summary>
    /// Tiles in finished lines found by the current check. A tile is listed once, and the list is
    /// emptied before the check returns.
    /// </summary>
    List<MainCubePlane> listDoneCubePlane = new List<MainCubePlane>();
    /// <summary>
    /// Animal indices toggled in and out while CheckLinedAnimal scores, so each two-tile line
    /// counts once.
    /// </summary>
    List<int> listDoneIdxAnimal = new List<int>();
    /// <summary>
    /// AddAnimal calls scheduled by Invoke but not yet run: each scheduling adds one and each
    /// AddAnimal subtracts one.
    /// </summary>
    public int addWaitNum;

    static Dictionary<string, int> ds;

	/// <summary>
	/// Sizes the grid and places the pivots. This container moves by -offsetPos on each axis and
	/// Outer's local position becomes +offsetPos, the same half-span OnCompleteTwistTween adds back
	/// when it turns positions inside Outer into indices.
	/// </summary>
	void Start ()
	{
        // A value of -1 means no size was chosen elsewhere, so the Inspector value stays.
        if (GlobalManager.cubeNum != -1)
        {
            cubeNum = GlobalManager.cubeNum;
        }
        // Published through MainStatics so other classes read the same edge count.
        MainStatics.cubeNum = cubeNum;
        arrCube = new MainCube[cubeNum, cubeNum, cubeNum];
        layerMask = 1 << LayerMask.NameToLayer("Plane");
        // Input starts locked, and nothing in this class sets isLock back to false.
        isLock = true;
        offsetPos = (cubeNum - 1) * (cubeScale / 2f);
        transform.position = new Vector3(-offsetPos, -offsetPos, -offsetPos);
        RotateCubeContainerOuter.localPosition = new Vector3(offsetPos, offsetPos, offsetPos);
		//iTweenの初期化
    	iTween.Init(RotateCubeContainerInner.gameObject);
	}
	
	/// <summary>
	/// Handles one mouse gesture per press. A press picks a tile, a held drag with no tile turns
	/// the whole cube, and a release on a tile turns the drag into a quarter turn. Input is ignored
	/// while a twist or check runs, while locked, while MainStatics.isSkillCutin is set, or when
	/// time is paused.
	/// </summary>
	void Update ()
	{
        // Removes any leftover highlight as soon as input is locked; the early return below would
        // otherwise skip it.
        if (isLock && guide != null)
        {
            Destroy(guide);
        } 
        if (isTwisting || isChecking || isLock || MainStatics.isSkillCutin || Time.timeScale == 0)
        {
            return;
        }
		if (Input.GetMouseButtonDown(0))
		{
            touchPos = Input.mousePosition;

            // Only tiles on the Plane layer within 100 units count. A miss leaves touchCube null,
            // so the held branch can turn the whole cube.
            ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            if (Physics.Raycast(ray, out raycastHit, 100.0f, layerMask))
            {
                transTouchedCubePlane = raycastHit.collider.transform;
                // The hit tile's parent is a cube named x_y_z by MakeCube and the twist handlers,
                // so splitting on '_' gives its grid slot. int.Parse throws if that parent has any
                // other name.
                string[] strNameSplit = raycastHit.collider.transform.parent.name.Split('_');
                touchCube = arrCube[int.Parse(strNameSplit[0]), int.Parse(strNameSplit[1]), int.Parse(strNameSplit[2])];

                if (guide != null)
                {
                    Destroy(guide);
                }
                // Parenting the guide to the tile keeps it on that tile while the cube turns.
                guide = Instantiate(guideObj);
                guide.transform.position = raycastHit.collider.transform.position;
                guide.transform.rotation = raycastHit.collider.transform.rotation;
                guide.transform.parent = raycastHit.collider.transform;
            }
        }
        else if (Input.GetMouseButton(0) && touchCube == null && isCubeRotation)
        {
            if (!MainStatics.isLockRotation)
            {   
                // Mouse Y turns the cube about world X, and Mouse X, negated, turns it about world
                // Y, each scaled by cameraMoveSpeed. Space.World makes a drag act the same however
                // the cube is already turned.
                RotateCubeContainerOuter.Rotate(Input.GetAxis("Mouse Y") * cameraMoveSpeed, Input.GetAxis("Mouse X") * -cameraMoveSpeed, 0, Space.World);
            }
        }
        else if (Input.GetMouseButtonUp(0) && touchCube != null)
        {
            if (guide != null)
            {
                GameObject AddObj = Instantiate(rollObj);
                AddObj.transform.position = guide.transform.position;
                AddObj.transform.rotation = guide.transform.rotation;
                AddObj.transform.parent = guide.transform.parent;
                Destroy(guide);
            }


            // Each angle compares the tile's up vector with one of Outer's axes, rounded to whole
            // degrees so float noise still yields exactly 0 or 180. The up test goes first, then
            // right, then forward. If none gives 0 or 180, no twist happens.
            float angleUp = Mathf.Round(Vector3.Angle(transTouchedCubePlane.up, RotateCubeContainerOuter.up));
            float angleStand = Mathf.Round(Vector3.Angle(transTouchedCubePlane.up, RotateCubeContainerOuter.right));
            float angleRight = Mathf.Round(Vector3.Angle(transTouchedCubePlane.up, RotateCubeContainerOuter.forward));

            // Normalised screen drag from press to release; only its direction is used.
            Vector2 dirMouse = (Input.mousePosition - touchPos).normalized;
            //回転軸の左右判定用
            if (Input.mousePosition == touchPos)
            {
                // A tap without a drag has no direction, so no row is twisted.
            }
            else if (angleUp == 0 || angleUp == 180)
            {
                // Vector2.Angle keeps only the x and y parts of each Outer axis, so the drag is
                // compared with those axes as they lie in the x-y plane. On a top or bottom tile,
                // a drag nearer forward turns an X slice and one nearer right turns a Z slice.
                float foundationAngleF = Vector2.Angle(dirMouse, RotateCubeContainerOuter.forward);
                float foundationAngleS = Vector2.Angle(dirMouse, RotateCubeContainerOuter.right);

                // Folding into 0..90 measures how close the drag is to an axis line whatever its
                // sign, so a raw 150 becomes 30. The nearer axis picks the slice, with ties going
                // to F, and the raw angle picks the direction. Raw F 20 and raw S 110 fold to 20
                // and 70, so with angleUp 0 Twist("X", 1) runs.
                float standardAngleF = foundationAngleF <= 90 ? foundationAngleF : 180 - foundationAngleF;
                float standardAngleS = foundationAngleS <= 90 ? foundationAngleS : 180 - foundationAngleS;
                // angleUp 180 repeats these tests with every direction reversed.
                if (angleUp == 0)
                {
                    if (standardAngleF <= standardAngleS)
                    {
                        if (foundationAngleF <= 90)
                        {
                            //X軸の正
                            Twist("X", 1);
                        }
                        else
                        {
                            //X軸の負
                            Twist("X", -1);
                        }
                    }
                    else
                    {
                        if (foundationAngleS <= 90)
                        {
                            //Z軸の負
                            Twist("Z", -1);
                        }
                        else
                        {
                            //Z軸の正
                            Twist("Z", 1);
                        }
                    }
                }
                else
                {
                    if (standardAngleF <= standardAngleS)
                    {
                        if (foundationAngleF <= 90)
                        {
                            //X軸の負
                            Twist("X", -1);
                        }
                        else
                        {
                            //X軸の正
                            Twist("X", 1);
                        }
                    }
                    else
                    {
                        if (foundationAngleS <= 90)
                        {
                            //Z軸の正
                            Twist("Z", 1);
                        }
                        else
                        {
                            //Z軸の負
                            Twist("Z", -1);
                        }
                    }
                }
            }
            else if (angleStand == 0 || angleStand == 180)
            {
                // A tile facing along Outer's right axis: a drag nearer forward turns a Y slice,
                // one nearer up turns a Z slice, and the 180 case reverses each direction.
                float foundationAngleF = Vector2.Angle(dirMouse, RotateCubeContainerOuter.forward);
                float foundationAngleS = Vector2.Angle(dirMouse, RotateCubeContainerOuter.up);

                float standardAngleF = foundationAngleF <= 90 ? foundationAngleF : 180 - foundationAngleF;
                float standardAngleS = foundationAngleS <= 90 ? foundationAngleS : 180 - foundationAngleS;
                if (angleStand == 0)
                {
                    if (standardAngleF <= standardAngleS)
                    {
                        if (foundationAngleF <= 90)
                        {
                            //Y軸の負
                            Twist("Y", -1);
                        }
                        else
                        {
                            //Y軸の正
                            Twist("Y", 1);
                        }
                    }
                    else
                    {
                        if (foundationAngleS <= 90)
                        {
                            //Z軸の正
                            Twist("Z", 1);
                        }
                        else
                        {
                            //Z軸の負
                            Twist("Z", -1);
                        }
                    }
                }
                else
                {
                    if (standardAngleF <= standardAngleS)
                    {
                        if (foundationAngleF <= 90)
                        {
                            //Y軸の正
                            Twist("Y", 1);
                        }
                        else
                        {
                            //Y軸の負
                            Twist("Y", -1);
                        }
                    }
                    else
                    {
                        if (foundationAngleS <= 90)
                        {
                            //Z軸の負
                            Twist("Z", -1);
                        }
                        else
                        {
                            //Z軸の正
                            Twist("Z", 1);
                        }
                    }
                }
            }
            else if (angleRight == 0 || angleRight == 180)
            { 
                // A tile facing along Outer's forward axis: a drag nearer up turns an X slice, one
                // nearer right turns a Y slice, and the 180 case reverses each direction.
                float foundationAngleF = Vector2.Angle(dirMouse, RotateCubeContainerOuter.up);
                float foundationAngleS = Vector2.Angle(dirMouse, RotateCubeContainerOuter.right);

                float standardAngleF = foundationAngleF <= 90 ? foundationAngleF : 180 - foundationAngleF;
                float standardAngleS = foundationAngleS <= 90 ? foundationAngleS : 180 - foundationAngleS;
                if (angleRight == 0)
                {
                    
                    if (standardAngleF <= standardAngleS)
                    {
                        if (foundationAngleF <= 90)
                        {
                            //X軸の負
                            Twist("X", -1);
                        }
                        else
                        {
                            //X軸の正
                            Twist("X", 1);
                        }
                    }
                    else
                    {
                        if (foundationAngleS <= 90)
                        {
                            //Y軸の正
                            Twist("Y", 1);
                        }
                        else
                        {
                            //Y軸の負
                            Twist("Y", -1);
                        }
                    }
                }
                else
                {
                    if (standardAngleF <= standardAngleS)
                    {
                        if (foundationAngleF <= 90)
                        {
                            //X軸の正
                            Twist("X", 1);
                        }
                        else
                        {
                            //X軸の負
                            Twist("X", -1);
                        }
                    }
                    else
                    {
                        if (foundationAngleS <= 90)
                        {
                            //Y軸の負
                            Twist("Y", -1);
                        }
                        else
                        {
                            //Y軸の正
                            Twist("Y", 1);
                        }
                    }
                }
            }
            // Cleared after every release on a tile, twist or not, so the next press starts a
            // fresh gesture.
            touchCube = null;
        }
	}

    /******************************
     * Utility
     *****************************/
    public void SetIsCubeRotation(bool _flag)
    {
        isCubeRotation = _flag;
    }

    /// <summary>
    /// Turning Outer does not change its children's local positions, so arrCube and the cube names
    /// stay valid after this.
    /// </summary>
    public void ResetRotation()
    {
        RotateCubeContainerOuter.eulerAngles = defaultRotation;
    }

    /// <summary>
    /// Creates cubeNum³ cubes, eight for cubeNum 2. Each is placed under this container without
    /// keeping world position, so its localPosition is x, y, z times cubeScale. It is then moved
    /// under Outer keeping its world position. Outer is turned to defaultRotation only after every
    /// cube is under it, so all cubes turn with it.
    /// </summary>
    public void MakeCube()
    {
        isProcessing = true;
        for (int x = 0; x < cubeNum; x++)
        {
            for (int y = 0; y < cubeNum; y++)
            {
                for (int z = 0; z < cubeNum; z++)
                {
                    GameObject objMainCube = Instantiate(objCube);
                    // The name is the grid slot that Update parses on a press.
                    objMainCube.name = x + "_" + y + "_" + z;
                    objMainCube.transform.SetParent(transform, false);
                    objMainCube.transform.localScale = new Vector3(cubeScale, cubeScale, cubeScale);
                    objMainCube.transform.localPosition = new Vector3(x * cubeScale, y * cubeScale, z * cubeScale);
                    objMainCube.transform.SetParent(RotateCubeContainerOuter);
                    MainCube mainCubeCurrent = objMainCube.GetComponent<MainCube>();
                    mainCubeCurrent.x = x;
                    mainCubeCurrent.y = y;
                    mainCubeCurrent.z = z;
                    mainCubeCurrent.SetPlaneDeactive();
                    mainCubeCurrent.SetDicCubePlane();
                    arrCube[x, y, z] = mainCubeCurrent;
                }
            }
        }
        RotateCubeContainerOuter.eulerAngles = defaultRotation;
        isProcessing = false;
    }
    
    /// <summary>
    /// Places one random animal on cubeNum different cubes, one tile each, then checks for lines.
    /// Invoke runs it after scoring, so it lowers addWaitNum by one. A cube is retried if it
    /// already shows this animal on any tile or if GetPlaneRandom returns null for it. The loop
    /// repeats until cubeNum tiles are set.
    /// </summary>
    public void AddAnimal()
    {
        //get random cube
        int randomX;
        int randomY;
        int randomZ;

        PLANE planeBase = PLANE.TOP;
        // -1 is no slot, so the base test below matches nothing until a base cube is recorded.
        int baseX = -1;
        int baseY = -1;
        int baseZ = -1;

        int countLimit = 0;

        int idxAnimal = MainStatics.animalManager.GetIdxAnimalAtRandom(); 
        while (true)
        {
            bool noSameAnimal = true;
            randomX = UnityEngine.Random.Range(0, cubeNum);
            randomY = UnityEngine.Random.Range(0, cubeNum);
            randomZ = UnityEngine.Random.Range(0, cubeNum);

            // Keeps the base cube from being chosen again, so the tiles land on different cubes.
            if (baseX == randomX && baseY == randomY && baseZ == randomZ)
            {
                continue;
            }

            foreach (KeyValuePair<PLANE, MainCubePlane> kvp in arrCube[randomX, randomY, randomZ].dicCubePlane)
            {
                if (kvp.Value.animal != null && kvp.Value.animal.idxAnimal == idxAnimal)
                {
                    noSameAnimal = false;
                    break;
                }
            }
            if (!noSameAnimal)
            {
                continue;
            }
            MainCubePlane mainCubePlaneCurrent = arrCube[randomX, randomY, randomZ].GetPlaneRandom();
            if (mainCubePlaneCurrent != null)
            {
                // With cubeNum 2, the first placement (countLimit 0) records the base cube and the
                // face GetCurrentPlane reports for it, and the second placement (countLimit 1) is
                // tested against them.
                if (countLimit == cubeNum - 2)
                {
                    planeBase = mainCubePlaneCurrent.GetCurrentPlane(RotateCubeContainerOuter);
                    baseX = randomX;
                    baseY = randomY;
                    baseZ = randomZ;
                }
                else if (countLimit == cubeNum - 1)
                {
                    PLANE currentPlane = mainCubePlaneCurrent.GetCurrentPlane(RotateCubeContainerOuter);
                    // A second tile on the base's face and next to it along that face would
                    // already form a line, so the pick is retried; continue inside this switch
                    // restarts the while loop. Base (0,1,0) on TOP and candidate (1,1,0) on TOP
                    // share y and differ by 1 in x and 0 in z, so the candidate is rejected.
                    // Candidate (1,1,1) differs by 2 and is kept.
                    if (currentPlane == planeBase)
                    {
                        switch (currentPlane)
                        {
                            case PLANE.TOP:
                            case PLANE.BOTTOM:
                                if (randomY == baseY && Mathf.Abs(randomX - baseX) + Mathf.Abs(randomZ - baseZ) == 1)
                                {
                                    continue;
                                }
                                break;
                            case PLANE.FRONT:
                            case PLANE.BACK:
                                if (randomZ == baseZ && Mathf.Abs(randomX - baseX) + Mathf.Abs(randomY - baseY) == 1)
                                {
                                    continue;
                                }
                                break;
                            case PLANE.LEFT:
                            case PLANE.RIGHT:
                                if (randomX == baseX && Mathf.Abs(randomY - baseY) + Mathf.Abs(randomZ - baseZ) == 1)
                                {
                                    continue;
                                }
                                break;
                        }
                    }
                }
                mainCubePlaneCurrent.SetAnimal(idxAnimal);
                countLimit++;
            }
            if (countLimit >= cubeNum)
            {
                break;
            }
        }
        // Balances the increment made when this call was scheduled.
        addWaitNum -= 1;
        Sound.PlaySe("addAnimal");
        // Outside fever, or once fever is ending, rows must hold one animal; otherwise any full
        // row counts.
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
    /// Lays out defaultSetPair finished lines and then scrambles the cube. Faces are visited in
    /// PLANE's declared order. On each face, every row gets one animal index, so each row is a
    /// line. count advances per row and stops the fill at defaultSetPair rows, so idxAnimal must
    /// hold at least that many entries.
    /// </summary>
    public void SetAnimalFirstForLineMode()
    {
        isProcessing = true;

        int x;
        int y;
        int z;

        int count = 0;

        int[] idxAnimal;
        // When defaultSetPair exceeds defaultSetKind, some kind must fill more than one row, so
        // the duplication list is requested.
        if (MainStatics.defaultSetPair > MainStatics.defaultSetKind)
        {
            idxAnimal = MainStatics.animalManager.GetIdxAnimalFirstSetDuplication();
        }
        else
        {
            idxAnimal = MainStatics.animalManager.GetIdxAnimalFirstSet();
        }

        foreach(PLANE p in System.Enum.GetValues(typeof(PLANE)))
        {
            switch (p)
            {
                case PLANE.TOP:
                case PLANE.BOTTOM:
                    y = 0;
                    if (p == PLANE.TOP)
                    {
                        y = cubeNum - 1;
                    }
                    // With cubeNum 2 and defaultSetPair 3, the first face visited gives its two
                    // rows idxAnimal[0] and [1]. The next face's first row takes [2], and count 3
                    // ends the fill.
                    for (x = 0; x < cubeNum; x++)
                    {   
                        for (z = 0; z < cubeNum; z++)
                        {
                            arrCube[x, y, z].SetAnimal(p, idxAnimal[count]);
                        }
                        count++;
                        if (count >= MainStatics.defaultSetPair)
                        {
                            break;
                        }
                    }
                    break;
                case PLANE.FRONT:
                case PLANE.BACK:
                    z = 0;
                    if (p == PLANE.BACK)
                    {
                        z = cubeNum - 1;
                    }
                    for (x = 0; x < cubeNum; x++)
                    {
                        for (y = 0; y < cubeNum; y++)
                        {
                            arrCube[x, y, z].SetAnimal(p, idxAnimal[count]);
                        }
                        count++;
                        if (count >= MainStatics.defaultSetPair)
                        {
                            break;
                        }
                    }
                    break;
                case PLANE.LEFT:
                case PLANE.RIGHT:
                    x = 0;
                    if (p == PLANE.RIGHT)
                    {
                        x = cubeNum - 1;
                    }
                    for (y = 0; y < cubeNum; y++)
                    {
                        for (z = 0; z < cubeNum; z++)
                        {
                            arrCube[x, y, z].SetAnimal(p, idxAnimal[count]);
                        }
                        count++;
                        if (count >= MainStatics.defaultSetPair)
                        {
                            break;
                        }
                    }
                    break;
            }
            // Stops visiting faces once enough rows are filled.
            if (count >= MainStatics.defaultSetPair)
            {
                break;
            }      
        }

        // A move that leaves a finished line returns true, and i-- repeats that step. The loop can
        // therefore end only after a move that leaves no line, so play starts with no line, after
        // at least shuffleNum moves.
        for (int i = 0; i < shuffleNum; i++)
        {
            if (ShuffleCube())
            {
                i--;
            }
        }

        isProcessing = false;
    }

    /// <summary>
    /// Makes one random, instant quarter turn and reports whether it left a finished line. randMode
    /// fixes the index axis (0 x, 1 y, 2 z), randInverse the sign and randCubeNum the slice; int
    /// Random.Range excludes its top, so all stay in range. Rotate turns Inner at once with no
    /// tween, and OnCompleteShuffle restores everything in the same call.
    /// </summary>
    private bool ShuffleCube()
    {
        isTwisting = true;

        int randMode = UnityEngine.Random.Range(0, 3);
        int randInverse = UnityEngine.Random.Range(0, 2) == 0 ? 1 : -1;
        int randCubeNum = UnityEngine.Random.Range(0, cubeNum);
        switch (randMode)
        {
            case 0:
                for (int j = 0; j < cubeNum; j++)
                {
                    for (int k = 0; k < cubeNum; k++)
                    {
                        arrCube[randCubeNum, j, k].transform.SetParent(RotateCubeContainerInner);
                        listTwistCube.Add(arrCube[randCubeNum, j, k]);
                    }
                }
                RotateCubeContainerInner.Rotate(90 * randInverse, 0, 0);
                break;
            case 1:
                for (int i = 0; i < cubeNum; i++)
                {
                    for (int k = 0; k < cubeNum; k++)
                    {
                        arrCube[i, randCubeNum, k].transform.SetParent(RotateCubeContainerInner);
                        listTwistCube.Add(arrCube[i, randCubeNum, k]);
                    }
                }
                RotateCubeContainerInner.Rotate(0, 90 * randInverse, 0);
                break;
            case 2:
                for (int i = 0; i < cubeNum; i++)
                {
                    for (int j = 0; j < cubeNum; j++)
                    {
                        arrCube[i, j, randCubeNum].transform.SetParent(RotateCubeContainerInner);
                        listTwistCube.Add(arrCube[i, j, randCubeNum]);
                    }
                }
                RotateCubeContainerInner.Rotate(0, 0, 90 * randInverse);
                break;
        }
        return OnCompleteShuffle();
    }

    /// <summary>
    /// Starts an animated quarter turn of the slice through touchCube; "X" takes every cube sharing
    /// touchCube.x, and likewise for Y and Z. Inner is at identity before each twist, so RotateTo
    /// 90 * _dir on its local axis is one quarter turn. iTween calls OnCompleteTwistTween on this
    /// object after 0.2 seconds, and isTwisting blocks Update until then.
    /// </summary>
    private void Twist(string _fixedPos, int _dir = 1)
    {
        isTwisting = true;
        Sound.PlaySe("cubeTwist");
        switch (_fixedPos)
        {
            case "X":
                for (int j = 0; j < cubeNum; j++)
                {
                    for (int k = 0; k < cubeNum; k++)
                    {
                        arrCube[touchCube.x, j, k].transform.SetParent(RotateCubeContainerInner);
                        listTwistCube.Add(arrCube[touchCube.x, j, k]);
                    }
                }
                iTween.RotateTo(RotateCubeContainerInner.gameObject, iTween.Hash("x", 90 * _dir, "time", 0.2f,
                                "islocal", true, "oncomplete", "OnCompleteTwistTween", "onCompletetarget", gameObject, "easetype", "linear"));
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
                iTween.RotateTo(RotateCubeContainerInner.gameObject, iTween.Hash("y", 90 * _dir, "time", 0.2f,
                                "islocal", true, "oncomplete", "OnCompleteTwistTween", "onCompletetarget", gameObject, "easetype", "linear"));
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
                iTween.RotateTo(RotateCubeContainerInner.gameObject, iTween.Hash("z", 90 * _dir, "time", 0.2f,
                                "islocal", true, "oncomplete", "OnCompleteTwistTween", "onCompletetarget", gameObject, "easetype", "linear"));
                break;
        }
    }

    /// <summary>
    /// Finishes a twist. Each turned cube goes back under Outer keeping its world pose, and its new
    /// slot is read from its local position. With offsetPos 0.5, local -0.5 gives 0 and +0.5 gives
    /// 1, and RoundToInt absorbs tween error. A quarter turn maps the slice onto itself, so each
    /// slot of that slice is rewritten once.
    /// </summary>
    private void OnCompleteTwistTween()
    {
        foreach (MainCube mc in listTwistCube)
        {
            mc.transform.SetParent(RotateCubeContainerOuter);
            mc.x = Mathf.RoundToInt(mc.transform.localPosition.x + offsetPos);
            mc.y = Mathf.RoundToInt(mc.transform.localPosition.y + offsetPos);
            mc.z = Mathf.RoundToInt(mc.transform.localPosition.z + offsetPos);
            // Renamed too, because Update finds cubes by parsing the name.
            mc.name = mc.x.ToString() + "_" + mc.y.ToString() + "_" + mc.z.ToString();
            arrCube[mc.x, mc.y, mc.z] = mc;
            arrCube[mc.x, mc.y, mc.z].SetDicCubePlane();
        }
        listTwistCube.Clear();
        // Reset only after the cubes have left Inner, or they would turn back with it; the next
        // twist starts from zero.
        RotateCubeContainerInner.localRotation = Quaternion.identity;

        
        // Chooses the check by isFever alone, while AddAnimal also looks at isEndFever.
        if (!MainStatics.isFever)
        {
            CheckLinedAnimal();
        }
        else
        {
            CheckLinedAnimalSpecial();
        }

        // Cleared last, so input stays blocked until the line check has run.
        isTwisting = false;
    }

    /// <summary>
    /// Same rebuild as OnCompleteTwistTween, but the check runs with isExec false: it only reports
    /// whether a line exists, and nothing is scored or refilled.
    /// </summary>
    private bool OnCompleteShuffle()
    {
        foreach (MainCube mc in listTwistCube)
        {
            mc.transform.SetParent(RotateCubeContainerOuter);
            mc.x = Mathf.RoundToInt(mc.transform.localPosition.x + offsetPos);
            mc.y = Mathf.RoundToInt(mc.transform.localPosition.y + offsetPos);
            mc.z = Mathf.RoundToInt(mc.transform.localPosition.z + offsetPos);
            mc.name = mc.x.ToString() + "_" + mc.y.ToString() + "_" + mc.z.ToString();
            arrCube[mc.x, mc.y, mc.z] = mc;
            arrCube[mc.x, mc.y, mc.z].SetDicCubePlane();
        }
        listTwistCube.Clear();
        RotateCubeContainerInner.localRotation = Quaternion.identity;
        
        bool done = CheckLinedAnimal(false);
        

        isTwisting = false;

        return done;
    }

    /// <summary>
    /// Finds lines of one animal on every outer face and, when isExec is true, scores them and
    /// schedules refills. On each face, rows along one axis are scanned first, then rows along the
    /// other. A run is recorded once it reaches cubeNum tiles. Returns whether any line was found.
    /// </summary>
    private bool CheckLinedAnimal(bool isExec = true)
    {
        isChecking = true;

        foreach (PLANE p in System.Enum.GetValues(typeof(PLANE)))
        {
            // New for each face. It is not cleared between rows, but a run is recorded only after
            // every index has been rewritten in the current row, so leftovers from an earlier row
            // are never read.
            MainCubePlane[] animalSame = new MainCubePlane[cubeNum];
            switch (p)
            {
                case PLANE.TOP:
                case PLANE.BOTTOM:
                    {
                    // TOP is the last y layer and BOTTOM the first; BACK and RIGHT below likewise
                    // take the last z and x.
                    int y = 0;
                    if (p == PLANE.TOP)
                    {
                        y = cubeNum - 1;
                    }
                    
                    for (int z = 0; z < cubeNum; z++)
                    {                        
                        for (int x = 0; x < cubeNum; x++)
                        {
                            // Index 0 is taken without a check. Each later index needs its own
                            // tile and the previous one to hold the same animal index, so a
                            // recorded run has a non-null animal at every index. With cubeNum 2, a
                            // row counts only when both tiles show the same animal.
                            if(x == 0 || 
                                arrCube[x, y, z].dicCubePlane[p].animal != null && 
                                animalSame[x - 1].animal != null && 
                                animalSame[x - 1].animal.idxAnimal == arrCube[x, y, z].dicCubePlane[p].animal.idxAnimal)
                            {
                                animalSame[x] = arrCube[x, y, z].dicCubePlane[p];
                            }
                            else
                            {
                                break;
                            }

                            if (x >= cubeNum - 1)
                            {
                                // Contains keeps a tile listed once even if another line already
                                // covered it.
                                for (int l = 0; l < cubeNum; l++)
                                {                                    
                                    if (!listDoneCubePlane.Contains(animalSame[l]))
                                    {                                        
                                        listDoneCubePlane.Add(animalSame[l]);
                                    }
                                }
                            }
                        }
                    }


                    animalSame = new MainCubePlane[cubeNum];
                    for (int x = 0; x < cubeNum; x++)
                    {
                        for (int z = 0; z < cubeNum; z++)
                        {
                            // A row is abandoned as soon as it meets a tile already in a line, so
                            // a line crossing one found above is not recorded.
                            if (listDoneCubePlane.Contains(arrCube[x, y, z].dicCubePlane[p]))
                            {
                                break;
                            }

                            if (z == 0 || 
                                arrCube[x, y, z].dicCubePlane[p].animal != null &&
                                animalSame[z - 1].animal != null &&
                                animalSame[z - 1].animal.idxAnimal == arrCube[x, y, z].dicCubePlane[p].animal.idxAnimal)
                            {
                                animalSame[z] = arrCube[x, y, z].dicCubePlane[p];
                            }
                            else
                            {
                                break;
                            }

                            if (z >= cubeNum - 1)
                            {
                                for (int l = 0; l< cubeNum; l++)
                                {
                                    if (!listDoneCubePlane.Contains(animalSame[l]))
                                    {
                                        listDoneCubePlane.Add(animalSame[l]);
                                    }
                                }
                            }
                        }
                    }
                    break;
                    }
                // FRONT and BACK fix z; rows run along y first, then along x.
                case PLANE.FRONT:
                case PLANE.BACK:
                    int z_axis = 0;
                    if (p == PLANE.BACK)
                    {
                        z_axis = cubeNum - 1;
                    }
                    for (int x = 0; x < cubeNum; x++)
                    {                        
                        for (int y = 0; y < cubeNum; y++)
                        {
                            if (y == 0 || 
                                arrCube[x, y, z_axis].dicCubePlane[p].animal != null && 
                                animalSame[y - 1].animal != null && 
                                animalSame[y - 1].animal.idxAnimal == arrCube[x, y, z_axis].dicCubePlane[p].animal.idxAnimal)
                            {
                                animalSame[y] = arrCube[x, y, z_axis].dicCubePlane[p];
                            }
                            else
                            {
                                break;
                            }

                            if (y >= cubeNum - 1)
                            {
                                for (int l = 0; l < cubeNum; l++)
                                {
                                    if (!listDoneCubePlane.Contains(animalSame[l]))
                                    {
                                        listDoneCubePlane.Add(animalSame[l]);
                                    }
                                }
                            }
                        }
                    }

                    animalSame = new MainCubePlane[cubeNum];
                    for (int y = 0; y < cubeNum; y++)
                    {
                        for (int x = 0; x < cubeNum; x++)
                        {
                            if (listDoneCubePlane.Contains(arrCube[x, y, z_axis].dicCubePlane[p]))
                            {
                                break;
                            }
                            if (x == 0 ||
                                arrCube[x, y, z_axis].dicCubePlane[p].animal != null &&
                                animalSame[x - 1].animal != null &&
                                animalSame[x - 1].animal.idxAnimal == arrCube[x, y, z_axis].dicCubePlane[p].animal.idxAnimal)
                            {
                                animalSame[x] = arrCube[x, y, z_axis].dicCubePlane[p];
                            }
                            else
                            {
                                break;
                            }

                            if (x >= cubeNum - 1)
                            {
                                for (int l = 0; l < cubeNum; l++)
                                {
                                    if (!listDoneCubePlane.Contains(animalSame[l]))
                                    {
                                        listDoneCubePlane.Add(animalSame[l]);
                                    }
                                }
                            }
                        }
                    }
                    break;
                // LEFT and RIGHT fix x; rows run along y first, then along z.
                case PLANE.LEFT:
                case PLANE.RIGHT:
                    int x_axis = 0;
                    if(p == PLANE.RIGHT)
                    {
                        x_axis = cubeNum - 1;
                    }
                    for (int z = 0; z < cubeNum; z++)
                    {                        
                        for (int y = 0; y < cubeNum; y++)
                        {
                            if (y == 0 || 
                                arrCube[x_axis, y, z].dicCubePlane[p].animal != null &&
                                animalSame[y - 1].animal != null && animalSame[y - 1].animal.idxAnimal == arrCube[x_axis, y, z].dicCubePlane[p].animal.idxAnimal)
                            {
                                animalSame[y] = arrCube[x_axis, y, z].dicCubePlane[p];
                            }
                            else
                            {
                                break;
                            }

                            if (y >= cubeNum - 1)
                            {
                                for (int l = 0 ; l < cubeNum; l++)
                                {                                    
                                    if (!listDoneCubePlane.Contains(animalSame[l]))
                                    {                                        
                                        listDoneCubePlane.Add(animalSame[l]);
                                    }
                                }
                            }
                        }
                    }

                    animalSame = new MainCubePlane[cubeNum];
                    for (int y = 0; y < cubeNum; y++)
                    {
                        for (int z = 0; z < cubeNum; z++)
                        {
                            if (listDoneCubePlane.Contains(arrCube[x_axis, y, z].dicCubePlane[p]))
                            {
                                break;
                            }
                            if (z == 0 || 
                                arrCube[x_axis, y, z].dicCubePlane[p].animal != null && 
                                animalSame[z - 1].animal != null && 
                                animalSame[z - 1].animal.idxAnimal == arrCube[x_axis, y, z].dicCubePlane[p].animal.idxAnimal)
                            {
                                animalSame[z] = arrCube[x_axis, y, z].dicCubePlane[p];
                            }
                            else
                            {
                                break;
                            }

                            if (z >= cubeNum - 1)
                            {
                                for (int l = 0; l < cubeNum; l++)
                                {
                                    if (!listDoneCubePlane.Contains(animalSame[l]))
                                    {
                                        listDoneCubePlane.Add(animalSame[l]);
                                    }
                                }
                            }
                        }
                    }
                    break;               
            }
        }

        bool done = false;
        if (listDoneCubePlane.Count > 0)
        {
            done = true;
            int lineNum = 0;
            // Each line's tiles sit next to each other in the list, so toggling the index counts a
            // two-tile line once. The first tile adds index 5 and raises lineNum; the second finds
            // 5 and removes it, so a later line of the same animal counts again.
            if (isExec)
            {
                listDoneIdxAnimal.Clear();
                foreach (MainCubePlane p in listDoneCubePlane)
                {
                    if (!listDoneIdxAnimal.Contains(p.animal.idxAnimal))
                    {
                        MainStatics.scoreManager.SetBoxPrepare(p.animal);
                        listDoneIdxAnimal.Add(p.animal.idxAnimal);
                        lineNum++;
                    }
                    else
                    {
                        int idx = listDoneIdxAnimal.IndexOf(p.animal.idxAnimal);
                        listDoneIdxAnimal.RemoveAt(idx);
                    }
                    Sound.PlaySe("done");
                    // Every tile of every line goes to DoneAnimal with its own sound, whether or
                    // not its animal raised lineNum.
                    p.DoneAnimal(false);
                }

                MainStatics.scoreManager.SetBoxExec(false);
            }
            // Emptied even when isExec is false, so a dry run from OnCompleteShuffle leaves
            // nothing behind.
            listDoneCubePlane.Clear();

            // One AddAnimal per counted line, each 0.5 seconds later; a dry run keeps lineNum at 0
            // and schedules none.
            for(int l = 0 ; l < lineNum; l++)
            {
                addWaitNum += 1;
                Invoke("AddAnimal", 0.5f);
            }
        }

        isChecking = false;

        return done;
    }

    /// <summary>
    /// Fever form of CheckLinedAnimal, with the same two-direction scan per face. A row counts when
    /// every tile holds any animal, whatever the kinds, and scoring counts tiles rather than lines.
    /// </summary>
    private bool CheckLinedAnimalSpecial(bool isExec = true)
    {
        isChecking = true;

        foreach (PLANE p in System.Enum.GetValues(typeof(PLANE)))
        {
            MainCubePlane[] animalSame = new MainCubePlane[cubeNum];
            switch (p)
            {
                case PLANE.TOP:
                case PLANE.BOTTOM:
                    {
                    int y = 0;
                    if (p == PLANE.TOP)
                    {
                        y = cubeNum - 1;
                    }

                    for (int z = 0; z < cubeNum; z++)
                    {
                        for (int x = 0; x < cubeNum; x++)
                        {
                            // No index comparison here, so with cubeNum 2 a row holding two
                            // different animals is a line.
                            if (x == 0 ||
                                arrCube[x, y, z].dicCubePlane[p].animal != null &&
                                animalSame[x - 1].animal != null)
                            {
                                animalSame[x] = arrCube[x, y, z].dicCubePlane[p];
                            }
                            else
                            {
                                break;
                            }

                            if (x >= cubeNum - 1)
                            {
                                for (int l = 0; l < cubeNum; l++)
                                {
                                    if (!listDoneCubePlane.Contains(animalSame[l]))
                                    {
                                        listDoneCubePlane.Add(animalSame[l]);
                                    }
                                }
                            }
                        }
                    }


                    animalSame = new MainCubePlane[cubeNum];
                    for (int x = 0; x < cubeNum; x++)
                    {
                        for (int z = 0; z < cubeNum; z++)
                        {
                            if (listDoneCubePlane.Contains(arrCube[x, y, z].dicCubePlane[p]))
                            {
                                break;
                            }

                            if (z == 0 ||
                                arrCube[x, y, z].dicCubePlane[p].animal != null &&
                                animalSame[z - 1].animal != null)
                            {
                                animalSame[z] = arrCube[x, y, z].dicCubePlane[p];
                            }
                            else
                            {
                                break;
                            }

                            if (z >= cubeNum - 1)
                            {
                                for (int l = 0; l < cubeNum; l++)
                                {
                                    if (!listDoneCubePlane.Contains(animalSame[l]))
                                    {
                                        listDoneCubePlane.Add(animalSame[l]);
                                    }
                                }
                            }
                        }
                    }
                    break;
                    }
                case PLANE.FRONT:
                case PLANE.BACK:
                    int z_axis = 0;
                    if (p == PLANE.BACK)
                    {
                        z_axis = cubeNum - 1;
                    }
                    for (int x = 0; x < cubeNum; x++)
                    {
                        for (int y = 0; y < cubeNum; y++)
                        {
                            if (y == 0 ||
                                arrCube[x, y, z_axis].dicCubePlane[p].animal != null &&
                                animalSame[y - 1].animal != null)
                            {
                                animalSame[y] = arrCube[x, y, z_axis].dicCubePlane[p];
                            }
                            else
                            {
                                break;
                            }

                            if (y >= cubeNum - 1)
                            {
                                for (int l = 0; l < cubeNum; l++)
                                {
                                    if (!listDoneCubePlane.Contains(animalSame[l]))
                                    {
                                        listDoneCubePlane.Add(animalSame[l]);
                                    }
                                }
                            }
                        }
                    }

                    animalSame = new MainCubePlane[cubeNum];
                    for (int y = 0; y < cubeNum; y++)
                    {
                        for (int x = 0; x < cubeNum; x++)
                        {
                            if (listDoneCubePlane.Contains(arrCube[x, y, z_axis].dicCubePlane[p]))
                            {
                                break;
                            }
                            if (x == 0 ||
                                arrCube[x, y, z_axis].dicCubePlane[p].animal != null &&
                                animalSame[x - 1].animal != null)
                            {
                                animalSame[x] = arrCube[x, y, z_axis].dicCubePlane[p];
                            }
                            else
                            {
                                break;
                            }

                            if (x >= cubeNum - 1)
                            {
                                for (int l = 0; l < cubeNum; l++)
                                {
                                    if (!listDoneCubePlane.Contains(animalSame[l]))
                                    {
                                        listDoneCubePlane.Add(animalSame[l]);
                                    }
                                }
                            }
                        }
                    }
                    break;
                case PLANE.LEFT:
                case PLANE.RIGHT:
                    int x_axis = 0;
                    if (p == PLANE.RIGHT)
                    {
                        x_axis = cubeNum - 1;
                    }
                    for (int z = 0; z < cubeNum; z++)
                    {
                        for (int y = 0; y < cubeNum; y++)
                        {
                            if (y == 0 ||
                                arrCube[x_axis, y, z].dicCubePlane[p].animal != null &&
                                animalSame[y - 1].animal != null)
                            {
                                animalSame[y] = arrCube[x_axis, y, z].dicCubePlane[p];
                            }
                            else
                            {
                                break;
                            }

                            if (y >= cubeNum - 1)
                            {
                                for (int l = 0; l < cubeNum; l++)
                                {
                                    if (!listDoneCubePlane.Contains(animalSame[l]))
                                    {
                                        listDoneCubePlane.Add(animalSame[l]);
                                    }
                                }
                            }
                        }
                    }

                    animalSame = new MainCubePlane[cubeNum];
                    for (int y = 0; y < cubeNum; y++)
                    {
                        for (int z = 0; z < cubeNum; z++)
                        {
                            if (listDoneCubePlane.Contains(arrCube[x_axis, y, z].dicCubePlane[p]))
                            {
                                break;
                            }
                            if (z == 0 ||
                                arrCube[x_axis, y, z].dicCubePlane[p].animal != null &&
                                animalSame[z - 1].animal != null)
                            {
                                animalSame[z] = arrCube[x_axis, y, z].dicCubePlane[p];
                            }
                            else
                            {
                                break;
                            }

                            if (z >= cubeNum - 1)
                            {
                                for (int l = 0; l < cubeNum; l++)
                                {
                                    if (!listDoneCubePlane.Contains(animalSame[l]))
                                    {
                                        listDoneCubePlane.Add(animalSame[l]);
                                    }
                                }
                            }
                        }
                    }
                    break;
            }
        }

        bool done = false;
        if (listDoneCubePlane.Count > 0)
        {
            done = true;
            int lineNum = 0;
            if (isExec)
            {
                listDoneIdxAnimal.Clear();
                foreach (MainCubePlane p in listDoneCubePlane)
                {
                    // Every tile is prepared and counted, so lineNum ends as the number of tiles.
                    MainStatics.scoreManager.SetBoxPrepare(p.animal);
                    listDoneIdxAnimal.Add(p.animal.idxAnimal);
                    lineNum++;
                    Sound.PlaySe("done");
                    p.DoneAnimal(false);
                }

                MainStatics.scoreManager.SetBoxExec(false);
            }
            listDoneCubePlane.Clear();

            // Half the tile count in refills: two two-tile lines give lineNum 4 and two AddAnimal
            // calls, and integer division drops an odd remainder.
            for (int l = 0; l < lineNum / 2; l++)
            {
                addWaitNum += 1;
                Invoke("AddAnimal", 0.5f);
            }
        }

        isChecking = false;

        return done;
    }

    /// <summary>
    /// Sends DoneAnimal with true to the parents of up to _doneNum randomly chosen animals. Each
    /// pick also sends it to the first animal in listAnimalOnCube with the same index, and the
    /// score box is prepared for the chosen animal only. pickNum counts picks actually made, so the
    /// refill count matches even if the list empties early.
    /// </summary>
    public void RandomDone(int _doneNum)
    {
        int pickNum = 0;
        for (int i = 0; i < _doneNum && MainStatics.animalManager.listAnimalOnCube.Count > 0; i++)
        {
            // Range with an int upper bound excludes it, so rand is a valid index. Picking stops
            // once the cube is empty.
            int rand = UnityEngine.Random.Range(0, MainStatics.animalManager.listAnimalOnCube.Count);
            MainAnimal ma = MainStatics.animalManager.listAnimalOnCube[rand];
            int idx = ma.idxAnimal;
            MainStatics.scoreManager.SetBoxPrepare(ma);

            Sound.PlaySe("done");
            ma.transform.parent.SendMessage("DoneAnimal", true);

            foreach (MainAnimal mAnimal in MainStatics.animalManager.listAnimalOnCube)
            {
                if (mAnimal.idxAnimal == idx)
                {
                    Sound.PlaySe("done");
                    mAnimal.transform.parent.SendMessage("DoneAnimal", true);
                    break;
                }
            }

            pickNum++;
        }

        // Here the score box runs with true; the line checks pass false.
        MainStatics.scoreManager.SetBoxExec(true);

        for(int j = 0; j < pickNum; j++)
        {
            addWaitNum += 1;
            Invoke("AddAnimal", 0.5f);
        }
    }

    /// <summary>
    /// Sends DoneAnimal to the first num animals of listAnimalOnCube, or to all of them when num is
    /// 0 or larger than the list. Walking from addNumMax - 1 down to 0 keeps the indices still to
    /// be read in place even if DoneAnimal takes entries out of the list. Refills are addNum / 2,
    /// so clearing 6 animals schedules 3 AddAnimal calls.
    /// </summary>
    public void RandomDoneByNum(int num = 0)
    {
        int addNum = 0;
        int addNumMax = num;
        if (addNumMax == 0 || addNumMax > MainStatics.animalManager.listAnimalOnCube.Count)
        {
            addNumMax = MainStatics.animalManager.listAnimalOnCube.Count;
        } 

        for (int i = addNumMax - 1; i >= 0; i--)
        {
            MainAnimal ma = MainStatics.animalManager.listAnimalOnCube[i];
            MainStatics.scoreManager.SetBoxPrepare(ma);
            Sound.PlaySe("done");
            ma.transform.parent.SendMessage("DoneAnimal", true);
            addNum++;
        }

        MainStatics.scoreManager.SetBoxExec(true);

        for (int j = 0; j < addNum/2; j++)
        {
            addWaitNum += 1;
            Invoke("AddAnimal", 0.5f);
        }
    }
}
