/*
 * Eases the camera each frame from its current values toward destination values set by other
 * components. Position, focal point, distance and pitch move 1/8 of the remaining gap per frame,
 * and heading moves 10 percent of the signed shortest angle. In GAME mode the camera orbits the
 * focal point at the eased heading, pitch and distance; in LOOKAT mode it sits at camPosition and
 * turns toward the focal point. Headings are kept between 0 and 360 and focal heights between 1
 * and 30.
 */
using System;
using UnityEngine;

[Serializable]
public class MasterCamera : MonoBehaviour
{
    public Vector3 camPosition;
    public Vector3 camDestPosition;
    public float camHeading;
    public float camDestHeading;
    public float camPitch;
    public float camDestPitch;
    public float camDistance;
    public float camDestDistance;
    public Vector3 camFocalPoint;
    public Vector3 camDestFocalPoint;
    public ECamModes camMode;

    public virtual void CamSetMode(ECamModes mode) => camMode = mode;

    public virtual void Update()
    {
        float oldWeight = 7f;
        float totalWeight = oldWeight + 1;
        float headingRate = 0.1f;
        if (!(camFocalPoint.y <= 30)) camFocalPoint.y = 30;
        if (!(camDestFocalPoint.y <= 30)) camDestFocalPoint.y = 30;
        // Weighted 7 to 1, so a distance of 15 heading for 10 becomes 14.375 after one frame.
        camDistance = (camDistance * oldWeight + camDestDistance) * (1 / totalWeight);
        if (!(camDestFocalPoint.y >= 1)) camDestFocalPoint.y = 1;
        if (!(camFocalPoint.y >= 1)) camFocalPoint.y = 1;
        camPosition = (camPosition * oldWeight + camDestPosition) * (1 / totalWeight);
        camFocalPoint = (camFocalPoint * oldWeight + camDestFocalPoint) * (1 / totalWeight);
        if (!(camDestHeading <= 360)) camDestHeading -= 360;
        if (!(camDestHeading >= 0)) camDestHeading += 360;
        // Steps the shorter way round: a heading of 350 heading for 10 moves by +2, not -34.
        camHeading += Cam_AngDiff(camDestHeading) * headingRate;
        if (!(camHeading <= 360)) camHeading -= 360;
        if (!(camHeading >= 0)) camHeading += 360;
        camPitch = (camPitch * oldWeight + camDestPitch) * (1 / totalWeight);
        Quaternion rotation;
        if (camMode == ECamModes.GAME)
        {
            rotation = Quaternion.Euler(camPitch, camHeading, 0);
            // The back offset at camDistance is rotated by pitch and heading and added to the
            // focal point.
            Vector3 position = rotation * new Vector3(0, 0, -camDistance) + camFocalPoint;
            transform.rotation = rotation;
            transform.position = position;
        }
        else if (camMode == ECamModes.LOOKAT)
        {
            rotation = Quaternion.LookRotation(camFocalPoint - transform.position);
            transform.rotation = Quaternion.Slerp(transform.rotation, rotation, Time.deltaTime * 6);
            transform.position = camPosition;
        }
    }

    public virtual void Cam_LookToGame()
    {
        Vector3 toFocus = camFocalPoint - camPosition;
        // Heading from camPosition toward the focal point, measured from +z toward +x. Distance
        // and heading snap at once; the pitch is untouched.
        camDestHeading = Mathf.Atan2(toFocus.x, toFocus.z);
        camDestHeading *= Mathf.Rad2Deg;
        camDestDistance = toFocus.magnitude;
        camDistance = camDestDistance;
        camHeading = camDestHeading;
    }

    public virtual void Cam_WarpToTarget()
    {
        // Snaps distance, heading, focal point and position, but leaves pitch to ease.
        camDistance = camDestDistance;
        camHeading = camDestHeading;
        camFocalPoint = camDestFocalPoint;
        camPosition = camDestPosition;
    }

    /// <summary>
    /// Checks heading within 10 degrees, distance within 0.5, pitch within 2 and height within 1;
    /// the focal point is not compared.
    /// </summary>
    public virtual bool Cam_IsAtTarget()
    {
        int atTarget;
        if (!(Mathf.Abs(Cam_AngDiff(camDestHeading)) <= 10))
            atTarget = 0;
        else if (!(Mathf.Abs(camDestDistance - camDistance) <= 0.5f))
            atTarget = 0;
        else if (!(Mathf.Abs(camDestPitch - camPitch) <= 2))
            atTarget = 0;
        else if (!(Mathf.Abs(camDestPosition.y - camPosition.y) <= 1))
            atTarget = 0;
        else
            atTarget = 1;
        return atTarget != 0;
    }

    /// <summary>
    /// Returns the signed shortest turn from camHeading to aTo, in -180 to 180. With camHeading 350
    /// and aTo 10 it computes -160, wraps to 200, then subtracts 180 for 20. Each wrap is applied
    /// once, so inputs must stay within one turn of the range.
    /// </summary>
    public virtual float Cam_AngDiff(float aTo)
    {
        float diff = 0;
        if (!(aTo <= 360)) aTo -= 360;
        if (!(aTo >= 0)) aTo += 360;
        diff = aTo + 180 - camHeading;
        if (!(diff <= 360)) diff -= 360;
        if (!(diff >= 0)) diff += 360;
        diff -= 180;
        return diff;
    }

    public virtual void Start()
    {
        // Distance starts at 15 and eases toward 10, so the camera pulls in over the first frames.
        camDestDistance = 10;
        camDistance = 15;
        camPitch = camDestPitch = 10;
    }

    public virtual void Main()
    {
    }
}
