/*
 * Draws a dimmed square background with a smaller, spinning disc on top, fading in and out. Update
 * moves a display level toward 1 while the spinner is enabled, or for a minimum time after it is
 * disabled, and moves it toward 0 otherwise. Draw renders whenever the level is above 0, so the
 * spinner stays visible while it fades out. Update must be called every frame for the fade and the
 * rotation to advance.
 */
using System;
using UnityEngine;

/// <summary>
/// A progress spinner object that will display a background with a small disc
/// spinning around (to display system processing) with an animated fade in/out.
/// </summary>
[System.Serializable]
public class UIProgressSpinner : UIObject
{
    public float fDispX;
    public float fDispY;
    public float fDispSize;
    public Texture2D pSpinnerBackground;
    public Texture2D pSpinner;
    public float fRotation;
    public float fRotationSpeed;
    public float fDisplayLevel;
    public float fDisplaySpeed;
    /// <summary>
    /// Seconds since the last switch from enabled to disabled; SetEnabled resets it.
    /// </summary>
    public float fDisplayTime;
    public float fMinimumDisplayTime;
    public UIProgressSpinner(Vector2 vPosition, float fSize)
    {
        fRotationSpeed = 600f;
        fDisplaySpeed = 10f;
        fMinimumDisplayTime = 2f;

        //Load the spinner background texture.
        pSpinnerBackground = ((Texture2D)Resources.Load("Textures/ProgressSpinnerBG", typeof(Texture2D)));

        //Load the spinner texture.
        pSpinner = ((Texture2D)Resources.Load("Textures/ProgressSpinner", typeof(Texture2D)));

        // Starting at the minimum means a new spinner is not held visible before it is first
        // enabled.
        fDisplayTime = fMinimumDisplayTime;

        SetPosition(vPosition);
        SetSize(fSize);

        // Starts disabled with a level of 0, so nothing is drawn until SetEnabled(true).
        m_enabled = false;
    }

    public virtual void SetPosition(Vector2 vPosition)
    {
        fDispX = vPosition.x;
        fDispY = vPosition.y;
    }

    public virtual void SetSize(float fSize)
    {
        fDispSize = fSize;
    }

    //
    // Update

    public override void Update(UIInputData uiInput)
    {
        // At a speed of 10 a full fade takes 0.1 s. Because the timer restarts on disable, the
        // spinner stays fully shown for 2 s after disabling and only then fades out.
        if ((m_enabled || (fDisplayTime < fMinimumDisplayTime)))
        {
            fDisplayLevel = Mathf.Clamp(fDisplayLevel + Time.deltaTime * fDisplaySpeed, 0, 1.0f);
        }
        else
        {
            fDisplayLevel = Mathf.Clamp(fDisplayLevel - Time.deltaTime * fDisplaySpeed, 0, 1.0f);
        }

        // Update the rotation of the spinner.
        fRotation += fRotationSpeed * Time.deltaTime;

        fDisplayTime += Time.deltaTime;
    }

    //
    // OnDestroy

    public virtual void OnDestroy()
    {
        pSpinnerBackground = null;
        pSpinner = null;
    }

    public override void SetEnabled(bool bEnabled)
    {
        if (m_enabled != bEnabled)
        {
            // Only the change from enabled to disabled restarts the timer.
            if (m_enabled)
            {
                fDisplayTime = 0.0f;
            }

            m_enabled = bEnabled;
        }
    }

    //
    // Draw

    public override void Draw()
    {
        if ((fDisplayLevel > 0))
        {
            Color pDispColour = new Color();
            Rect pItemPosition = new Rect();
            float fSpinnerShrink = 0.8f;
            Matrix4x4 savedMatrix;
            Vector2 vPoint = new Vector2();

            pItemPosition.x = fDispX;
            pItemPosition.y = fDispY;
            pItemPosition.width = fDispSize;
            pItemPosition.height = fDispSize;

            // Draw the background.
            pDispColour.r = 0.5f;
            pDispColour.g = 0.5f;
            pDispColour.b = 0.5f;
            // The background alpha reaches at most 0.5 and the spinner alpha at most 0.8, both
            // scaled by the display level.
            pDispColour.a = (fDisplayLevel * 0.5f);
            Graphics.DrawTexture(pItemPosition, pSpinnerBackground, new Rect(0, 0, 1, 1), 0, 0, 0, 0, pDispColour, null);

            pDispColour.a = (fDisplayLevel * 0.8f);
            // The spinner is shrunk to 80% and centred. Example: size 100 at (10, 10) gives x 20,
            // width 80 and pivot (60, 60).
            pItemPosition.x = (fDispX + ((fDispSize / 2) - ((fDispSize * fSpinnerShrink) / 2)));
            pItemPosition.y = (fDispY + ((fDispSize / 2) - ((fDispSize * fSpinnerShrink) / 2)));
            pItemPosition.width = (fDispSize * fSpinnerShrink);
            pItemPosition.height = (fDispSize * fSpinnerShrink);
            savedMatrix = GUI.matrix;
            vPoint.x = (pItemPosition.x + (pItemPosition.width / 2));
            vPoint.y = (pItemPosition.y + (pItemPosition.height / 2));
            // Only the spinner is drawn under the rotation, and the saved matrix is restored
            // afterwards.
            GUIUtility.RotateAroundPivot(fRotation, vPoint);
            Graphics.DrawTexture(pItemPosition, pSpinner, new Rect(0, 0, 1, 1), 0, 0, 0, 0, pDispColour, null);
            GUI.matrix = savedMatrix;
        }
    }
}
