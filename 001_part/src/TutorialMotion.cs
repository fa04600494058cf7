/*
 * Holds a timed path of touch motions: each segment moves from a start to an end position over a
 * length of time, and segments sit back to back, so SetMotion must be called for indices in
 * ascending order. Queries take a time, find the segment covering it, and return an interpolated
 * position, a speed modifier or whether to show the touch highlight.
 */
using UnityEngine;
using System;

[Serializable]
public class TutorialMotion
{
    public int iCount;
    public Vector2[] vStartPos;
    public Vector2[] vEndPos;
    public float[] fStartTime;
    public float[] fEndTime;
    public float fTotalTime;
    public bool[] bShowTouchHighlight;
    public bool[] bSmoothTime;

    public TutorialMotion(int iMotionCount)
    {
        iCount = iMotionCount;
        // A count of 0 or less leaves the arrays null, so any later SetMotion call or query
        // throws.
        if (iMotionCount > 0)
        {
            vStartPos = new Vector2[iMotionCount];
            vEndPos = new Vector2[iMotionCount];
            fStartTime = new float[iMotionCount];
            fEndTime = new float[iMotionCount];
            bShowTouchHighlight = new bool[iMotionCount];
            bSmoothTime = new bool[iMotionCount];
        }
    }

    public virtual void SetMotion(int iIndex, Vector2 _vStartPos, Vector2 _vEndPos, float _fLength, bool _bShowTouchHighlight, bool _bSmoothTime)
    {
        vStartPos[iIndex] = _vStartPos;
        vEndPos[iIndex] = _vEndPos;
        // Start time chains from the previous end: lengths 1.0 then 0.5 give segments 0–1.0 and
        // 1.0–1.5, and fTotalTime becomes the end of the last segment set.
        if (iIndex == 0)
            fStartTime[iIndex] = 0;
        else
            fStartTime[iIndex] = fEndTime[iIndex - 1];
        fEndTime[iIndex] = fStartTime[iIndex] + _fLength;
        fTotalTime = fEndTime[iIndex];
        bShowTouchHighlight[iIndex] = _bShowTouchHighlight;
        bSmoothTime[iIndex] = _bSmoothTime;
    }

    private int IndexFromTime(float fTime)
    {
        // The first match wins, so a boundary time belongs to the earlier segment; a time outside
        // every segment falls back to segment 0.
        for (int i = 0; i < iCount; i++)
            if (fTime >= fStartTime[i] && fTime <= fEndTime[i])
                return i;
        return 0;
    }

    public virtual float GetModifierForTime(float fTime)
    {
        int i = IndexFromTime(fTime);
        float fCurrentPercent = (fTime - fStartTime[i]) / (fEndTime[i] - fStartTime[i]);
        float fAcceleration = 0.1f;
        float fDecell = 0.4f;
        float fModifier;
        if (!bSmoothTime[i])
            fModifier = 1;
        else
        {
            // Eases in over the first 10% and out over the last 40%; e.g. 5% gives 0.5 and 80%
            // gives 1-(0.2/0.4) = 0.5, with a floor of 0.1 applied below.
            if (fCurrentPercent <= fAcceleration)
                fModifier = fCurrentPercent / fAcceleration;
            else if (fCurrentPercent >= 1 - fDecell)
                fModifier = 1 - ((fCurrentPercent - (1 - fDecell)) / fDecell);
            else
                fModifier = 1;
        }
        return Mathf.Max(fModifier, 0.1f);
    }

    public virtual Vector2 GetPositionForTime(float fTime)
    {
        int i = IndexFromTime(fTime);
        float fCurrentPercent = (fTime - fStartTime[i]) / (fEndTime[i] - fStartTime[i]);
        Vector2 vPosition = new Vector2();
        // Linear interpolation, e.g. (0,0) to (10,20) at 25% gives (2.5,5); equal endpoints return
        // the start as is.
        if (vStartPos[i] == vEndPos[i])
            vPosition = vStartPos[i];
        else
        {
            vPosition.x = vStartPos[i].x + (vEndPos[i].x - vStartPos[i].x) * fCurrentPercent;
            vPosition.y = vStartPos[i].y + (vEndPos[i].y - vStartPos[i].y) * fCurrentPercent;
        }
        return vPosition;
    }

    public virtual bool GetShowHighlightForTime(float fTime)
    {
        int i = IndexFromTime(fTime);
        return bShowTouchHighlight[i];
    }
}
