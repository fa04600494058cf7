/*
 * Shows a picker that displays one environment at a time. The constructor lays out one button per
 * environment texture, plus a name label and an unlock message for each, a shared lock image, and
 * back and forward arrow buttons. Each is offset from the given position by amounts multiplied by
 * Controls.uiScaleFactor. Each frame, Update reads touch input, refreshes hover highlighting, and
 * on release changes m_currentEnvironmentIndex. Draw renders only the entry at that index, adding
 * the lock image and unlock message when GetEnvironmentUnlocked reports it locked. Move shifts
 * every child together so they stay aligned.
 */
using Boo.Lang.Runtime;
using System;
using UnityEngine;

// *************************************************
// ENVIRONMENT SELECT UI
// *************************************************
[Serializable]
public class UIEnvironmentSelectObject : UIObject
{
    public UIButtonObject m_backButton;
    public UIButtonObject m_forwardButton;
    /// <summary>
    /// One button per environment, all placed at the same spot; only the one at
    /// m_currentEnvironmentIndex is drawn or hit-tested.
    /// </summary>
    public UIButtonObject[] m_environments;
    public UITextureObject[] m_environmentsNamesTexture;
    public UITextureObject[] m_environmentsUnlockMessage;
    public UITextureObject m_lockedTexture;
    /// <summary>
    /// Taken from environmentTextures.Length, so the name and unlock-message texture arrays passed
    /// in must be at least this long or the constructor's loop throws IndexOutOfRangeException.
    /// </summary>
    public int m_numEnvironments;
    /// <summary>
    /// The constructor, SetEnvironmentIndex and the moves in Update keep this between 0 and
    /// m_numEnvironments - 1; Draw and Update index the arrays with it directly.
    /// </summary>
    public int m_currentEnvironmentIndex;
    /// <summary>
    /// Set through SetTransitioningOut; makes Update play the arrows' shrink animation instead of
    /// their shake animation.
    /// </summary>
    public bool m_transitioningOut;

    public UIEnvironmentSelectObject(Rect position, int defaultEnvironmentIndex, Texture2D[] environmentTextures, Texture2D[] environmentNameTextures, Texture2D[] environmentUnlockMessageTextures, Texture2D lockedTexture, Texture2D backButtonTexture, Texture2D forwardButtonTexture)
    {
        m_position = position;
        m_numEnvironments = environmentTextures.Length;
        m_transitioningOut = false;

        // An out-of-range default falls back to the first environment, e.g. a default of 5 with 3
        // textures gives index 0.
        if (defaultEnvironmentIndex >= 0 && defaultEnvironmentIndex < m_numEnvironments)
            m_currentEnvironmentIndex = defaultEnvironmentIndex;
        else
            m_currentEnvironmentIndex = 0;

        // CreateRect supplies a texture-sized rectangle and only x and y are replaced, so the
        // offsets (0 and 67 for the back arrow, 450 and 67 for the forward arrow) are scaled by
        // uiScaleFactor while the size comes from CreateRect.
        Rect backButtonRect = Controls.CreateRect(0, 0, backButtonTexture);
        backButtonRect.x = position.x + Controls.uiScaleFactor.x * 0;
        backButtonRect.y = position.y + Controls.uiScaleFactor.y * 67;
        m_backButton = new UIButtonObject(backButtonRect, backButtonRect, 0, string.Empty, TextStyle.WHITE, backButtonTexture, 12.0f, 0.385f, new Vector2(0.1f, 0.1f));

        Rect forwardRect = Controls.CreateRect(0, 0, forwardButtonTexture);
        forwardRect.x = position.x + Controls.uiScaleFactor.x * 450;
        forwardRect.y = position.y + Controls.uiScaleFactor.y * 67;
        m_forwardButton = new UIButtonObject(forwardRect, forwardRect, 0, string.Empty, TextStyle.WHITE, forwardButtonTexture, 12.0f, 0.385f, new Vector2(0.1f, 0.1f));

        // Initialize array of environments
        m_environments = new UIButtonObject[m_numEnvironments];
        // Initialize arrays of text names
        m_environmentsNamesTexture = new UITextureObject[m_numEnvironments];
        m_environmentsUnlockMessage = new UITextureObject[m_numEnvironments];

        for (int i = 0; i < m_numEnvironments; ++i)
        {
            // Initialize the button textures
            Rect environmentRect = Controls.CreateRect(0, 0, environmentTextures[i]);
            // Every environment button gets the same origin, 74 scaled units right of the widget,
            // so changing the index swaps the image in place.
            environmentRect.x = position.x + Controls.uiScaleFactor.x * 74;
            environmentRect.y = position.y + Controls.uiScaleFactor.y * 0;
            m_environments[i] = new UIButtonObject(environmentRect, environmentRect, 0, string.Empty, TextStyle.WHITE, environmentTextures[i], 0, 0, new Vector2(1, 1));

            Rect environmentTextureRect = Controls.CreateRect(0, 0, environmentNameTextures[i]);
            // Centres the name over the button as button x plus half the width difference: a
            // 300-wide button and a 100-wide name give x = button x + 100. It sits 40 scaled units
            // above the button.
            environmentTextureRect.x = m_environments[i].m_position.x + (0.5f * m_environments[i].m_position.width - 0.5f * environmentTextureRect.width);
            environmentTextureRect.y = m_environments[i].m_position.y - 40 * Controls.uiScaleFactor.y;
            m_environmentsNamesTexture[i] = new UITextureObject(environmentTextureRect, environmentNameTextures[i]);

            environmentTextureRect = Controls.CreateRect(0, 0, environmentUnlockMessageTextures[i]);
            environmentTextureRect.x = m_environments[i].m_position.x + (0.5f * m_environments[i].m_position.width - 0.5f * environmentTextureRect.width);
            // The unlock message uses the same horizontal centring but sits 170 scaled units below
            // the button's top edge.
            environmentTextureRect.y = m_environments[i].m_position.y + 170 * Controls.uiScaleFactor.y;
            m_environmentsUnlockMessage[i] = new UITextureObject(environmentTextureRect, environmentUnlockMessageTextures[i]);
        }

        // Load lock texture
        Rect rect = Controls.CreateRect(0, 0, lockedTexture);
        // The lock image is centred on the whole widget's width rather than on the environment
        // button.
        rect.x = position.x + (position.width * 0.5f) - (rect.width * 0.5f);
        rect.y = position.y + Controls.uiScaleFactor.y * 36;
        m_lockedTexture = new UITextureObject(rect, lockedTexture);
    }

    public override void Update(UIInputData inputData, bool scrolling)
    {
        if (m_enabled == true)
        {
            // Both arrows are updated every frame, even at the ends of the list where Draw hides
            // them.
            m_backButton.Update(inputData, scrolling);
            m_forwardButton.Update(inputData, scrolling);

            // Update animations
            if (m_transitioningOut)
            {
                m_backButton.PerformShrinkAnimation();
                m_forwardButton.PerformShrinkAnimation();
            }
            else
            {
                m_backButton.PerformShakeAnimation();
                m_forwardButton.PerformShakeAnimation();
            }

            // Hover flags are refreshed while touching and on release; the !m_released term makes
            // them false on release, so highlights clear when the finger lifts.
            if (inputData.m_touching || inputData.m_released)
            {
                bool hoverOverEnvironment = false;
                // Each pass tests the button at m_currentEnvironmentIndex, so only the displayed
                // environment can take hover.
                for (int i = 0; i < m_numEnvironments; ++i)
                {
                    if (m_environments[m_currentEnvironmentIndex].GetHoverOver(inputData.m_position))
                    {
                        m_environments[m_currentEnvironmentIndex].m_hoveredOver = !inputData.m_released;
                        hoverOverEnvironment = true;
                    }
                    else m_environments[m_currentEnvironmentIndex].m_hoveredOver = false;
                }
                // A touch over the environment button clears both arrow highlights, so the image
                // and an arrow never highlight together.
                if (!hoverOverEnvironment)
                {
                    m_forwardButton.m_hoveredOver = m_forwardButton.GetHoverOver(inputData.m_position) && !inputData.m_released;
                    m_backButton.m_hoveredOver = m_backButton.GetHoverOver(inputData.m_position) && !inputData.m_released;
                }
                else
                {
                    m_forwardButton.m_hoveredOver = false;
                    m_backButton.m_hoveredOver = false;
                }
            }

            // The selection changes only on release and not while scrolling; the done flag lets at
            // most one of the three actions fire per release.
            if (inputData.m_released && !scrolling)
            {
                bool done = false;
                // Tapping the environment image cycles forward and wraps: with 3 environments,
                // index 2 becomes (2 + 1) % 3 = 0.
                if (m_environments[m_currentEnvironmentIndex].GetHoverOver(inputData.m_position) && !done)
                {
                    m_currentEnvironmentIndex += 1;
                    m_currentEnvironmentIndex %= m_numEnvironments;
                    done = true;
                    // Play click sound
                    AudioManager.StopSoundEffect(3);
                    AudioManager.Play(AudioTag.SOUNDFX, 3, 1f, 1f, false);
                }
                // Back only works above index 0, matching Draw, which hides the back arrow there.
                if (m_currentEnvironmentIndex > 0 && m_backButton.GetHoverOver(inputData.m_position) && !done)
                {
                    m_currentEnvironmentIndex--;
                    done = true;
                    // Play click sound
                    AudioManager.StopSoundEffect(3);
                    AudioManager.Play(AudioTag.SOUNDFX, 3, 1f, 1f, false);
                }
                // Forward stops at the last index instead of wrapping, unlike tapping the image.
                if (m_currentEnvironmentIndex < m_numEnvironments - 1 && !done)
                {
                    if (m_forwardButton.GetHoverOver(inputData.m_position))
                    {
                        m_currentEnvironmentIndex += 1;
                        done = true;
                        // Play click sound
                        AudioManager.StopSoundEffect(3);
                        AudioManager.Play(AudioTag.SOUNDFX, 3, 1f, 1f, false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Moves every environment and its labels, not just the one shown, so changing the index after
    /// a move keeps the layout intact.
    /// </summary>
    public override void Move(Vector2 offset)
    {
        base.Move(offset);
        m_forwardButton.Move(offset);
        m_backButton.Move(offset);
        for (int i = 0; i < m_numEnvironments; ++i)
        {
            m_environments[i].Move(offset);
            m_environmentsNamesTexture[i].Move(offset);
            m_environmentsUnlockMessage[i].Move(offset);
        }
        m_lockedTexture.Move(offset);
    }

    public override void Draw()
    {
        if (m_enabled == true)
        {
            // The count check stops an empty list from indexing the arrays here.
            if (m_numEnvironments > 0)
            {
                m_environments[m_currentEnvironmentIndex].Draw();
                m_environmentsNamesTexture[m_currentEnvironmentIndex].Draw();
                // A locked environment still shows its image and name, with the lock image and
                // that environment's unlock message drawn on top.
                if (GetEnvironmentUnlocked(m_currentEnvironmentIndex) == false)
                {
                    m_lockedTexture.Draw();
                    m_environmentsUnlockMessage[m_currentEnvironmentIndex].Draw();
                }
            }

            // Draw left and right buttons
            if (m_currentEnvironmentIndex > 0)
                m_backButton.Draw();
            // Each arrow is drawn only when a move in that direction is possible; with a single
            // environment, neither is drawn.
            if (m_currentEnvironmentIndex < m_numEnvironments - 1)
                m_forwardButton.Draw();
        }
    }

    /// <summary>
    /// Passes the flag down to both arrow buttons as well as storing it for Update's choice of
    /// animation.
    /// </summary>
    public virtual void SetTransitioningOut(bool flag)
    {
        m_transitioningOut = flag;
        m_backButton.SetTransitioningOut(flag);
        m_forwardButton.SetTransitioningOut(flag);
    }

    public virtual int GetEnvironmentIndex()
    {
        return m_currentEnvironmentIndex;
    }

    /// <summary>
    /// Out-of-range indices are ignored, leaving the current selection unchanged.
    /// </summary>
    public virtual void SetEnvironmentIndex(int index)
    {
        if (index >= 0 && index < m_numEnvironments)
        {
            m_currentEnvironmentIndex = index;
        }
    }

    /// <summary>
    /// Only index 1 is gated, by ProfileManager.IsItemUnlocked(0); every other index counts as
    /// unlocked.
    /// </summary>
    public virtual bool GetEnvironmentUnlocked(int index)
    {
        if (index == 1)
            return ProfileManager.IsItemUnlocked(0);
        return true;
    }
}
