/*
 * Keeps the one selected tower brick, with -10 in brickSelectedID meaning none, and drives the
 * visuals and camera around it. Touches are resolved to bricks by raycasts, either against 54
 * proxy colliders that track towerSetUp.newBricks or against the shared pivot collider fitted onto
 * the current brick. The hit point, converted into the brick's local frame, decides which face was
 * touched. Selecting shows a corner marker parented to the brick and tinted by its load, and
 * attaches BrickSelectedScript. Clearing undoes both and refreshes the load visuals of
 * neighbouring layers.
 */
using System;
using UnityEngine;

[Serializable]
public class BrickSelect : MonoBehaviour
{
    public static TaskManagerScript taskMgr;
    public static AudioManager audioMgr;
    public static TowerSetUp towerSetUp;
    public static MasterCamera camMaster;
    public static GameFlow gameFlow;
    public static Replace replace;
    public static Approx approx;
    public static InputMgr inputMgr;
    public static ArcadeScript arcadeScript;
    /// <summary>
    /// A value of -10 marks no selection; Clear_Selected and the getters test this value rather
    /// than brickSelected.
    /// </summary>
    public int brickSelectedID;
    public BrickData brickSelected;
    /// <summary>
    /// Touch point in the selected brick's local frame. GetSelectedFaceFromPos reads it, so it must
    /// be refreshed before a face is derived.
    /// </summary>
    public Vector3 brickSelectPosition;
    /// <summary>
    /// brickFaceSelected steers the camera methods. brickFaceTouched is set only by
    /// CheckForCurrentBrick2, so a touch can be read without changing the selected face.
    /// </summary>
    public int brickFaceSelected;
    public int brickFaceTouched;
    public Vector3 brickSelectWorldPosition;
    public float brickSelectDistance;
    public Color col;
    public GameObject TouchCollider;
    public GameObject[] brickTouchCollider;
    /// <summary>
    /// Indexed by a brick's load in SetBrickSelected: white for load 0, then redder up to pure red
    /// at 3. Loads outside 0 to 3 throw IndexOutOfRangeException.
    /// </summary>
    public static Color[] tightnessColors = new Color[]{new Color(1, 1, 1), new Color(1f, 0.45f, 0.45f), new Color(1f, 0.3f, 0.3f), new Color(1, 0f, 0f)};

    public virtual void Awake()
    {
        GameObject appController = null;
        appController = GameObject.Find("ApplicationController");
        // ApplicationController may be absent; taskMgr then stays null and SetSelection skips the
        // arcade call.
        if (appController)
        {
            taskMgr = (TaskManagerScript)appController.GetComponent(typeof(TaskManagerScript));
            audioMgr = (AudioManager)appController.GetComponent(typeof(AudioManager));
        }
        gameFlow = (GameFlow)gameObject.GetComponent(typeof(GameFlow));
        arcadeScript = (ArcadeScript)GetComponent(typeof(ArcadeScript));
        inputMgr = (InputMgr)gameObject.GetComponent(typeof(InputMgr));
        towerSetUp = (TowerSetUp)gameObject.GetComponent(typeof(TowerSetUp));
        approx = (Approx)gameObject.GetComponent(typeof(Approx));
        replace = (Replace)gameObject.GetComponent(typeof(Replace));
        camMaster = (MasterCamera)Camera.main.GetComponent(typeof(MasterCamera));
        brickSelectedID = -10;
        // Starts disabled, so Start, and with it the initial Clear_Selected, runs only once the
        // component is first enabled.
        enabled = false;
    }

    public virtual void CreateTouchColliders()
    {
        int index = 0;
        // One proxy per entry of towerSetUp.newBricks by index, so that array needs at least 54
        // entries. Each proxy carries its index and brick, so BrickUnder can map a hit back to a
        // brick.
        brickTouchCollider = new GameObject[54];
        index = 0;
        for (; index < brickTouchCollider.Length; index++)
        {
            BoxCollider boxCollider = null;
            TouchColliderScript touchColliderScript = null;
            brickTouchCollider[index] = (GameObject)UnityEngine.Object.Instantiate(TouchCollider, Vector3.zero, Quaternion.identity);
            brickTouchCollider[index].name = "TC" + index;
            touchColliderScript = (TouchColliderScript)brickTouchCollider[index].GetComponent(typeof(TouchColliderScript));
            touchColliderScript.id = index;
            touchColliderScript.brick = towerSetUp.newBricks[index];
            boxCollider = (BoxCollider)brickTouchCollider[index].GetComponent(typeof(BoxCollider));
            // The box is centred on the proxy and sized to the brick's length, height and size, so
            // once UpdateTouchColliders copies a brick's pose the proxy overlaps that brick.
            boxCollider.center = new Vector3(0, 0, 0);
            boxCollider.size = new Vector3(towerSetUp.brickLength, towerSetUp.brickHeight, towerSetUp.brickSize);
            // Proxies stay inactive until UpdateTouchColliders runs.
            brickTouchCollider[index].active = false;
        }
    }

    public virtual void UpdateTouchColliders()
    {
        int index = 0;
        index = 0;
        for (; index < brickTouchCollider.Length; index++)
        {
            // Activates and re-poses every proxy on each call. Proxies do not follow their bricks
            // on their own, so this must run again after bricks move.
            brickTouchCollider[index].active = true;
            brickTouchCollider[index].transform.position = towerSetUp.newBricks[index].obj.transform.position;
            brickTouchCollider[index].transform.rotation = towerSetUp.newBricks[index].obj.transform.rotation;
        }
    }

    public virtual void EndTouchColliders()
    {
        int index = 0;
        index = 0;
        // Inactive proxies are ignored by physics raycasts, so BrickUnder cannot hit them after
        // this.
        for (; index < brickTouchCollider.Length; index++) brickTouchCollider[index].active = false;
    }

    public virtual void Start() => Clear_Selected();

    public virtual void Clear_Selected()
    {
        // Does nothing when nothing is selected.
        if (brickSelectedID != -10)
        {
            if (brickSelected.obj)
            {
                // Refreshes load visuals for the row below (only when one exists), the brick's own
                // row and the row above. The row above is read as layers[row + 1], so layers needs
                // an entry past the brick's row.
                if (brickSelected.row > 0)
                    towerSetUp.Layer_VisualiseLoad(towerSetUp.layers[checked(brickSelected.row - 1)]);
                if (brickSelected.row > -1)
                {
                    towerSetUp.Layer_VisualiseLoad(towerSetUp.layers[brickSelected.row]);
                    towerSetUp.Layer_VisualiseLoad(towerSetUp.layers[checked(brickSelected.row + 1)]);
                }
                BrickSelectedScript brickSelectedScript = null;
                brickSelectedScript = (BrickSelectedScript)brickSelected.obj.GetComponent(typeof(BrickSelectedScript));
                // Removes the BrickSelectedScript that SetBrickSelected added.
                if (brickSelectedScript) UnityEngine.Object.Destroy(brickSelectedScript);
            }
            brickSelected = null;
            brickSelectedID = -10;
            towerSetUp.selectedCornerObj.active = false;
            // The marker is detached so it is neither carried along nor destroyed with the brick.
            towerSetUp.selectedCornerObj.transform.parent = null;
        }
    }

    public virtual int GetSelectedBrickDataID() => brickSelectedID;

    /// <summary>
    /// Returns null while the ID is -10, even if brickSelected still holds a value; the face getter
    /// likewise returns 0 when nothing is selected.
    /// </summary>
    public virtual BrickData GetSelectedBrickData() => brickSelectedID == -10 ? null : brickSelected;

    public virtual int BrickSelect_GetFaceSelected() => brickSelectedID == -10 ? 0 : brickFaceSelected;

    /// <summary>
    /// Changes only pitch, target height and focal point; the heading is left as it is.
    /// </summary>
    public virtual void BrickSelect_SetCamera()
    {
        float brickHeading = 0;
        Transform brickTransform = null;
        brickTransform = brickSelected.obj.transform;
        Vector3 towerAxisLocal;
        towerAxisLocal = new Vector3(0, brickTransform.position.y, 0);
        towerAxisLocal = brickTransform.InverseTransformPoint(towerAxisLocal);
        brickHeading = brickTransform.rotation.eulerAngles.y;
        camMaster.camDestPitch = 20;
        camMaster.camDestPosition.y = brickTransform.position.y;
        camMaster.camDestFocalPoint = brickTransform.position;
    }

    public virtual void BrickSelect_SetCamera2()
    {
        float heading = 0;
        float brickHeading = 0;
        Transform brickTransform = null;
        brickTransform = brickSelected.obj.transform;
        Vector3 towerAxisLocal;
        float turnPlus;
        float turnMinus;
        towerAxisLocal = new Vector3(0, brickTransform.position.y, 0);
        towerAxisLocal = brickTransform.InverseTransformPoint(towerAxisLocal);
        brickHeading = brickTransform.rotation.eulerAngles.y;
        camMaster.camDestPitch = 20;
        // Faces 0 and 2 put the camera 60 or 120 degrees off the brick heading, depending on which
        // side of the brick, along local z, the world point (0, brick y, 0) lies. Face 3 and all
        // other faces get a fixed offset of 45 or 235 degrees, signed toward whichever candidate
        // needs the smaller turn from the current heading.
        if (brickFaceSelected == 0)
            if (!(towerAxisLocal.z >= 0))
                heading = brickHeading - 120;
            else
                heading = brickHeading - 60;
        else if (brickFaceSelected == 2)
            if (!(towerAxisLocal.z <= 0))
                heading = brickHeading + 60;
            else
                heading = brickHeading + 120;
        else if (brickFaceSelected == 3)
        {
            // Worked case: brick heading 90 and camera heading 100 give Cam_AngDiff 35 for 135 and
            // -55 for 45, so 135 is chosen.
            turnPlus = camMaster.Cam_AngDiff(brickHeading + 45);
            turnMinus = camMaster.Cam_AngDiff(brickHeading - 45);
            if (!(Mathf.Abs(turnPlus) >= Mathf.Abs(turnMinus)))
                heading = brickHeading + 45;
            else
                heading = brickHeading - 45;
        }
        else
        {
            // brickHeading from eulerAngles lies in 0 to 360, so plus or minus 235 stays within
            // the single wrap that Cam_AngDiff and MasterCamera.Update each apply.
            turnPlus = camMaster.Cam_AngDiff(brickHeading + 235);
            turnMinus = camMaster.Cam_AngDiff(brickHeading - 235);
            if (!(Mathf.Abs(turnPlus) >= Mathf.Abs(turnMinus)))
                heading = brickHeading + 235;
            else
                heading = brickHeading - 235;
        }
        camMaster.camDestHeading = heading;
        camMaster.camDestPosition.y = brickTransform.position.y;
        camMaster.camDestFocalPoint = brickTransform.position;
    }

    public virtual void BrickSelect_SetCamera3()
    {
        float heading = 0;
        float brickHeading = 0;
        Transform brickTransform = null;
        brickTransform = brickSelected.obj.transform;
        Vector3 brickXAxis = new Vector3();
        brickXAxis = (Vector3)brickTransform.localToWorldMatrix.GetColumn(0);
        // The heading comes from the brick's world X axis projected on the ground plane, in
        // degrees, rather than from eulerAngles; an X axis along world +x gives 0.
        brickHeading = Mathf.Atan2(-brickXAxis.z, brickXAxis.x) * Mathf.Rad2Deg;
        camMaster.camDestPitch = 30;
        // Face 3 looks along that heading, faces 0 and 2 turn 90 degrees either way, and other
        // faces turn 180.
        if (brickFaceSelected == 0)
            heading = brickHeading - 90;
        else if (brickFaceSelected == 2)
            heading = brickHeading + 90;
        else if (brickFaceSelected == 3)
            heading = brickHeading;
        else
            heading = brickHeading - 180;
        // With the gyro camera on, the heading is left to gyro input and only height and focal
        // point move.
        if (!ProfileManager.GetUseGyroCamera()) camMaster.camDestHeading = heading;
        // Camera height and focal point sit 4 units below the brick.
        camMaster.camDestPosition.y = brickTransform.position.y - 4;
        camMaster.camDestFocalPoint = brickTransform.position;
        camMaster.camDestFocalPoint.y = camMaster.camDestFocalPoint.y - 4;
    }

    public virtual void SetSelectedFace(int face) => brickFaceSelected = face;

    /// <summary>
    /// Classifies the local touch point: x above 1.3 is face 0, x below -1.3 is face 2, otherwise
    /// positive z is face 1 and the rest is face 3. For example, (0.5, 0, -0.2) gives face 3, and x
    /// exactly 1.3 falls through to the z test.
    /// </summary>
    public virtual int GetSelectedFaceFromPos()
    {
        int face = 0;
        if (!(brickSelectPosition.x <= 1.3f))
            face = 0;
        else if (!(brickSelectPosition.x >= -1.3f))
            face = 2;
        else if (!(brickSelectPosition.z <= 0))
            face = 1;
        else
            face = 3;
        return face;
    }

    /// <summary>
    /// Refreshes the stored hit data for a brick without touching the face, the marker or
    /// BrickSelectedScript. In arcade mode, and only when a task manager was found, it also passes
    /// the brick to ArcadeScript.
    /// </summary>
    public virtual void SetSelection(BrickData brick, RaycastHit hit)
    {
        brickSelected = brick;
        brickSelectedID = brick.id;
        brickSelectWorldPosition = hit.point;
        brickSelectPosition = brick.obj.transform.InverseTransformPoint(hit.point);
        brickSelectDistance = hit.distance;

        AudioManager audioManager = (AudioManager)Camera.main.GetComponent(typeof(AudioManager));
        if (taskMgr)
            if (taskMgr.GetGameModeArcade()) arcadeScript.SetSelectedBlockParameters(brickSelected);
    }

    public virtual void BrickSelect_SetSelected(BrickData brick)
    {
        // Clears first, so passing null leaves nothing selected with the ID at -10.
        Clear_Selected();
        brickSelected = brick;
        if (brick != null)
        {
            brickSelectedID = brick.id;
            MoveRecorder.SetBrick(brickSelectedID);
            SetBrickSelected(brick);
        }
        // Runs after SetBrickSelected, so on this path the marker ends up at scale 0.01 instead of
        // 0.012.
        towerSetUp.selectedCornerObj.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
    }

    /// <summary>
    /// Relies on brickSelectWorldPosition already holding the touch point, as set by SetSelection,
    /// BrickUnder or CheckForCurrentBrick2, since the face is derived from it.
    /// </summary>
    public virtual void SetBrickSelected(BrickData brick)
    {
        // Clears only when a brick is held; Clear_Selected itself also checks the ID.
        if (brickSelected != null) Clear_Selected();
        DebugRigidBody(brick);
        brickSelected = brick;
        brickSelectedID = brickSelected.id;
        brickSelectPosition = brickSelected.obj.transform.InverseTransformPoint(brickSelectWorldPosition);
        MoveRecorder.SetBrick(brickSelectedID);
        SetSelectedFace(GetSelectedFaceFromPos());
        towerSetUp.selectedCornerObj.active = true;
        towerSetUp.selectedCornerObj.transform.position = brick.obj.transform.position;
        towerSetUp.selectedCornerObj.transform.rotation = brick.obj.transform.rotation;
        // Parenting after copying the pose keeps the marker fixed to the brick as it moves.
        towerSetUp.selectedCornerObj.transform.parent = brick.obj.transform;
        towerSetUp.selectedCornerObj.transform.localScale = new Vector3(0.012f, 0.012f, 0.012f);
        towerSetUp.selectedCornerObj.renderer.material.SetColor("_Color", BrickSelect.tightnessColors[brickSelected.load]);
        // Each selection adds a fresh BrickSelectedScript, which Clear_Selected later destroys.
        brickSelected.obj.AddComponent(typeof(BrickSelectedScript));
    }

    public virtual void Highlight(BrickData brick)
    {
    }

    public virtual void HighlightOff()
    {
    }

    public virtual BrickData BrickUnder(Vector3 pos)
    {
        RaycastHit hit = new RaycastHit();
        // Layer mask 256 limits the cast to layer 8. The ray starts at touch 0's screen position
        // and reaches 100 units.
        int layerMask = 256;
        BrickData brickData;
        if (Physics.Raycast(Camera.main.ScreenPointToRay(inputMgr.InpMgr_GetTouchPos(0)), out hit, 100, layerMask))
        {
            // The hit object is expected to carry a TouchColliderScript, whose brick is returned.
            // The hit point and distance are stored for a later SetBrickSelected.
            TouchColliderScript touchColliderScript = (TouchColliderScript)hit.collider.gameObject.GetComponent(typeof(TouchColliderScript));
            brickSelectWorldPosition = hit.point;
            brickSelectDistance = hit.distance;
            brickData = touchColliderScript.brick;
        }
        else
            brickData = null;
        return brickData;
    }

    public virtual void BS_SetApproxForInteractions()
    {
        // Starts from a full revert, then removes approximation from the selected row, the row
        // above and, when it exists, the row below.
        approx.SuperApprox_RevertAll();
        towerSetUp.DeApproximateLayer(brickSelected.row);
        towerSetUp.DeApproximateLayer(checked(brickSelected.row + 1));
        if (checked(brickSelected.row - 1) >= 0)
        {
            towerSetUp.DeApproximateLayer(checked(brickSelected.row - 1));
            // The row below is shown with load visual 1.
            towerSetUp.Layer_VisualiseLoadSpecific(towerSetUp.layers[checked(brickSelected.row - 1)], 1);
        }
        // For an unloaded brick, the row above (only if the brick's row is below height - 2) and
        // the row below get the 0f variant of the visual.
        if (brickSelected.load == 0)
        {
            if (brickSelected.row < checked(towerSetUp.height - 2))
                towerSetUp.Layer_VisualiseLoadSpecific2(towerSetUp.layers[checked(brickSelected.row + 1)], 0f);
            if (brickSelected.row > 0)
                towerSetUp.Layer_VisualiseLoadSpecific2(towerSetUp.layers[checked(brickSelected.row - 1)], 0f);
        }
        // Forces approximation on two bands away from the brick: row + 3 to height - 1 with third
        // argument 10, and 0 to max(row - 3, 0) with height - 1. For row 5 and height 18 these
        // bands are 8 to 17 and 0 to 2.
        checked
        {
            approx.SuperApprox_LayersForce(brickSelected.row + 3, towerSetUp.height - 1, 10);
        }
        checked
        {
            approx.SuperApprox_LayersForce(0, Mathf.Max(brickSelected.row - 3, 0), towerSetUp.height - 1);
        }
    }

    /// <summary>
    /// Moves this object onto the selected brick and casts against the shared pivot collider at the
    /// given size, updating the touched face on a hit, not the selected face.
    /// </summary>
    public virtual RaycastHit CheckForCurrentBrick2(Vector3 size)
    {
        RaycastHit hitInfo = new RaycastHit();
        Vector3 position = new Vector3();
        Camera camera = FindCamera();
        BoxCollider boxCollider = null;
        boxCollider = towerSetUp.pivotCollider;
        transform.position = brickSelected.obj.transform.position;
        transform.rotation = brickSelected.obj.transform.rotation;
        // The shared pivot collider is resized here and keeps this size for later casts until
        // CheckForCurrentBrick sets its own.
        boxCollider.center = Vector3.zero;
        boxCollider.size = size;
        position = inputMgr.InpMgr_GetTouchPos(0);
        // On a miss the default RaycastHit comes back with a null collider, and the stored hit
        // data keep their old values.
        if (!boxCollider.Raycast(camera.ScreenPointToRay(position), out hitInfo, 100f)) return hitInfo;
        brickSelectWorldPosition = hitInfo.point;
        brickSelectPosition = brickSelected.obj.transform.InverseTransformPoint(hitInfo.point);
        brickSelectDistance = hitInfo.distance;
        brickFaceTouched = GetSelectedFaceFromPos();
        return hitInfo;
    }

    public virtual void CheckForCurrentBrick()
    {
        Vector3 position = new Vector3();
        RaycastHit hit = new RaycastHit();
        bool hitSelected = false;
        bool dragging = false;
        Camera camera = FindCamera();
        BoxCollider boxCollider = null;
        bool reselect = false;
        boxCollider = towerSetUp.pivotCollider;
        transform.position = brickSelected.obj.transform.position;
        transform.rotation = brickSelected.obj.transform.rotation;
        boxCollider.center = Vector3.zero;
        // Needs a selected brick, since brickSelected.obj is read before any null check. The pivot
        // box is set to 3 by 0.5 by 1 around that brick.
        boxCollider.size = new Vector3(3, 0.5f, 1);
        if (inputMgr.InpMgr_GetTouchPressed(0))
        {
            dragging = false;
            position = inputMgr.InpMgr_GetTouchPos(0);
            reselect = false;
            if (GetSelectedBrickData() != null)
            {
                // A press on the box re-records the hit for the same brick through SetSelection
                // and returns.
                hitSelected = boxCollider.Raycast(camera.ScreenPointToRay(position), out hit, 100);
                if (hitSelected)
                {
                    reselect = true;
                    if (reselect)
                    {
                        SetSelection(brickSelected, hit);
                        return;
                    }
                }
            }
        }
        if (inputMgr.InpMgr_GetTouchCount() == 1)
        {
            Vector3 dragOffset = new Vector3();
            dragOffset = inputMgr.InpMgr_GetTouchPos(0) - position;
            if (!(dragOffset.magnitude <= 12))
                dragging = true;
        }
    }

    /// <summary>
    /// Uses a Camera on this object when there is one, otherwise the main camera.
    /// </summary>
    public virtual Camera FindCamera() => !camera ? Camera.main : camera;

    public virtual void DebugRigidBody(BrickData brick)
    {
    }

    public virtual void Main()
    {
    }
}
