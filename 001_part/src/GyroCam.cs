/*
 * Turns device orientation from MotLibPlugin into a camera heading, and during the extract phase
 * into a pitch as well. Both are written as MasterCamera destinations so its easing applies. Begin
 * captures the camera's current heading as an offset, anchoring the gyro to that heading; until it
 * runs the offset is 0.
 */
using System;
using Boo.Lang;
using UnityEngine;

[Serializable]
public class GyroCam : MonoBehaviour
{
    public BrickSelect bs;
    public MasterCamera camMaster;
    public GameFlow gameFlow;
    public float camHeadingOffset;

    public virtual void Awake()
    {
        bs = (BrickSelect)GameObject.Find("GameControlObj").GetComponent(typeof(BrickSelect));
        gameFlow = (GameFlow)GameObject.Find("GameControlObj").GetComponent(typeof(GameFlow));
        camMaster = (MasterCamera)GetComponent(typeof(MasterCamera));
    }

    public virtual void Begin() => camHeadingOffset = camMaster.camHeading;

    public virtual void Update()
    {
        Matrix4x4 rotation = new Matrix4x4();
        Vector3 flatRow = new Vector3();
        float radToDeg = 0;
        if (MotLibPlugin.MotLib_DataAvailable() == 0) return;
        rotation = MotLibPlugin.MotLib_GetRotation(0);
        radToDeg = Mathf.Rad2Deg;
        // Whichever of rotation rows 1 and 2 has the larger y component picks the plane the
        // heading is measured in. Row 1 is flattened and normalised, and in the first case the
        // sign of row 2's z flips the reference.
        if (!(Mathf.Abs(rotation.GetRow(1).y) <= Mathf.Abs(rotation.GetRow(2).y)))
        {
            flatRow = (Vector3)rotation.GetRow(1);
            flatRow.z = 0;
            flatRow.Normalize();
            if (!(rotation.GetRow(2).z <= 0))
                camMaster.camDestHeading = Mathf.Atan2(-flatRow.x, flatRow.y) * radToDeg;
            else
                camMaster.camDestHeading = Mathf.Atan2(-flatRow.x, -flatRow.y) * radToDeg;
        }
        else
        {
            flatRow = (Vector3)rotation.GetRow(1);
            flatRow.y = 0;
            flatRow.Normalize();
            camMaster.camDestHeading = Mathf.Atan2(-flatRow.x, -flatRow.z) * radToDeg;
        }
        camMaster.camDestHeading = camMaster.camDestHeading + camHeadingOffset;
        // atan2 gives -180 to 180 and MasterCamera keeps camHeading within 0 to 360, so the sum
        // lies in -180 to 540 and a single wrap brings it into range.
        if (!(camMaster.camDestHeading < 360f)) camMaster.camDestHeading = camMaster.camDestHeading - 360;
        else if (!(camMaster.camDestHeading >= 0)) camMaster.camDestHeading = camMaster.camDestHeading + 360;
        // With a selected brick the pitch is fixed at 20. Without one it follows the device tilt
        // from row 2's z, limited to 15 to 45 degrees.
        if (gameFlow.GetGamePhase() == GamePhases.iEXTRACT)
            if (bs.GetSelectedBrickData() != null)
                camMaster.camDestPitch = 20;
            else
            {
                camMaster.camDestPitch = Mathf.Asin(rotation.GetRow(2).z) * radToDeg;
                if (!(camMaster.camDestPitch >= 15)) camMaster.camDestPitch = 15;
                if (!(camMaster.camDestPitch <= 45)) camMaster.camDestPitch = 45;
            }
    }

    public virtual void Main()
    {
    }
}
