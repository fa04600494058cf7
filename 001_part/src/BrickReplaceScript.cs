/*
 * Watches one brick. Awake caches shared scene components and this brick's data in static and
 * instance fields. While a brick is selected, Update ends any drag and restarts placement through
 * Replace when this brick leaves a height band near the tower top. Collisions end a drag when this
 * brick is pressed below the top row, and every impact plays a contact sound. When no drag is
 * active and the brick rests level on the row below the top and passes _CheckPivotBrick, the
 * component removes itself.
 */
using System;
using UnityEngine;

[Serializable]
public class BrickReplaceScript : MonoBehaviour
{
    public static GameFlow gameFlow;
    public static TowerSetUp towerSetUp;
    public static BrickSelect brickSelect;
    public static DragRigidbody dragger;
    public static Replace replace;
    public static GameObject ground;
    /// <summary>
    /// Static, so one flag is shared by every instance: any brick leaving the band arms it, and the
    /// first Update that then sees no drag in progress clears it and calls Replace_Start.
    /// </summary>
    public static bool resetFlag;
    public BrickData brick;

    public virtual void Awake()
    {
        gameFlow = (GameFlow)GameObject.Find("GameControlObj").GetComponent(typeof(GameFlow));
        towerSetUp = (TowerSetUp)GameObject.Find("GameControlObj").GetComponent(typeof(TowerSetUp));
        brickSelect = (BrickSelect)GameObject.Find("GameControlObj").GetComponent(typeof(BrickSelect));
        dragger = (DragRigidbody)GameObject.Find("GameControlObj").GetComponent(typeof(DragRigidbody));
        replace = (Replace)GameObject.Find("GameControlObj").GetComponent(typeof(Replace));
        ground = GameObject.Find("GroundPlane");
        brick = towerSetUp.BrickGetFromObj(gameObject);
        resetFlag = false;
    }

    public virtual void Update()
    {
        if (brickSelect.GetSelectedBrickData() == null) return;
        if (resetFlag && DragRigidbody.brick == null)
        {
            resetFlag = false;
            replace.Replace_Start();
        }
        else if (!(gameObject.rigidbody.position.y >= checked(towerSetUp.height - 3) * 0.58f))
        {
            // Below (height - 3) scaled by 0.58 the reset is armed only while a drag is active;
            // above height scaled by 0.58 plus 5 it is always armed. With height 18 the band runs
            // from 8.7 to 15.44.
            if (DragRigidbody.brick != null)
            {
                resetFlag = true;
                dragger.Terminate();
            }
        }
        else if (!(gameObject.rigidbody.position.y <= towerSetUp.height * 0.58f + 5f))
        {
            resetFlag = true;
            if (DragRigidbody.brick != null) dragger.Terminate();
        }
    }

    public virtual void OnCollisionStay(Collision collisionInfo)
    {
        BrickData brickData = null;
        int row = 0;
        brickData = towerSetUp.BrickGetFromObj(collisionInfo.gameObject);
        if (brickData != null) row = brickData.row;
        // Contacts with anything that is not a tower brick fall back to row 0. The first brick of
        // the touched row supplies that row's reference height and orientation.
        Transform rowTransform = towerSetUp.layers[row].bricks[0].obj.transform;
        if (DragRigidbody.brick != null)
        {
            // While dragging, touching the top row with this brick's centre more than half a brick
            // height below that row's reference ends the drag.
            if (row == towerSetUp.height)
                if (!(gameObject.transform.position.y >= rowTransform.position.y - towerSetUp.brickHeight * 0.5f))
                    dragger.Terminate();
        }
        else if (row == checked(towerSetUp.height - 1))
            if (!(gameObject.transform.position.y <= rowTransform.position.y))
            {
                // Compares the up axes of the reference brick and this brick. Only a tilt
                // magnitude below 0.05235988 together with a passing _CheckPivotBrick on the row
                // below the top destroys this component, which ends its Update and collision
                // handling.
                float tilt = towerSetUp.UpVec_Diff((Vector3)rowTransform.localToWorldMatrix.GetColumn(1), (Vector3)gameObject.transform.localToWorldMatrix.GetColumn(1));
                if (!(Mathf.Abs(tilt) >= 0.05235988f)) if (towerSetUp._CheckPivotBrick(brick, towerSetUp.layers[checked(towerSetUp.height - 1)])) UnityEngine.Object.Destroy(this);
            }
    }

    public virtual void OnCollisionEnter(Collision collisionInfo)
    {
        // Same top-row drag check as in OnCollisionStay, applied at first contact.
        if (DragRigidbody.brick != null)
        {
            BrickData brickData = null;
            int row = 0;
            brickData = towerSetUp.BrickGetFromObj(collisionInfo.gameObject);
            if (brickData != null) row = brickData.row;
            Transform rowTransform = towerSetUp.layers[row].bricks[0].obj.transform;
            if (row == towerSetUp.height)
                if (!(gameObject.transform.position.y >= rowTransform.position.y - towerSetUp.brickHeight * 0.5f))
                    dragger.Terminate();
        }
        // Runs on every impact, whether or not a drag is active and whatever was hit. Loudness
        // comes from Controls.Interpclamp given the relative impact speed and the bounds 0, 0.65,
        // 0.5 and 5. Sound 17 is played with a random factor from 0.8 to 1.2, and its volume is
        // then set to the same loudness.
        float loudness = Controls.Interpclamp(0, 0.65f, collisionInfo.relativeVelocity.magnitude, 0.5f, 5f);
        AudioManager.Play(AudioTag.SOUNDFX, 17, UnityEngine.Random.Range(0.8f, 1.2f), loudness, false);
        AudioManager.Volume(AudioTag.SOUNDFX, 17, loudness);
    }

    public virtual void Main()
    {
    }
}
