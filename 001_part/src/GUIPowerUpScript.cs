/*
 * Runs a Unity shop screen where the player spends coins on four boosts and can hand a bought
 * boost back for its full price. Awake finds the TaskManagerScript and MenuControllerScript and
 * loads textures. SetupScreen then reads the coin balance and boost counts from ProfileManager and
 * builds seven UIButtonObject entries. Each frame, Update reads input, buys or refunds on release,
 * re-runs CheckWhichBoostCanAfford and animates the grey overlays, while OnGUI draws rows laid out
 * in design units multiplied by TaskManagerScript.uiScaleFactor. Pressing back or play sets
 * transitionAway; once all seven buttons finish shrinking, the counts and coins go back to
 * ProfileManager, the component destroys itself and navigation moves on.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Button slots are fixed throughout: 0 back, 1 rewind, 2 double multiplier, 3 extra time, 4 wild
/// card, 5 play button, 6 play sticker. ProfileManager power-up slots use a different order: 0
/// double multiplier, 1 wild card, 2 extra time, 3 rewind.
/// </summary>
[Serializable]
public class GUIPowerUpScript : MonoBehaviour
{
    /// <summary>
    /// Found through the ApplicationController object in Awake; supplies the skin, shared textures,
    /// layout offsets and the current UI stage. The scale factor used by every position is a static
    /// on TaskManagerScript.
    /// </summary>
    public TaskManagerScript taskMgrScript;
    /// <summary>
    /// Component on the same GameObject; it supplies the per-frame input and receives the back and
    /// play navigation calls.
    /// </summary>
    public MenuControllerScript parentScript;
    public int MAX_USER_POWERUP;
    /// <summary>
    /// Boost counts loaded from ProfileManager in SetupScreen and saved back when the screen
    /// closes. A purchase here raises a count only from 0 to 1, and a refund lowers it by one.
    /// </summary>
    public int numberDoubleMultiplier;
    public int numberWildCard;
    public int numberExtraTime;
    public int numberRewind;
    /// <summary>
    /// Tints for a row overlay: alphaGreen marks an owned boost and each grey tint marks an
    /// unaffordable one. Update rewrites a grey tint's alpha every frame while that boost's
    /// can't-afford animation runs.
    /// </summary>
    public Color alphaGreen;
    public Color alphaGreyRewind;
    public Color alphaGreyExtraTime;
    public Color alphaGreyDoubleMultiplier;
    public Color alphaGreyWildCard;
    /// <summary>
    /// Working coin balance. Purchases and refunds change only this copy until the transition
    /// finishes and ProfileManager.SetCurrency stores it.
    /// </summary>
    public int userCoins;
    /// <summary>
    /// Pivot for rotating and scaling a sold stamp, recomputed from position before each use.
    /// </summary>
    public Vector2 center;
    /// <summary>
    /// Divider rectangle. For the first three dividers only y changes, while x, width and height
    /// are set just before the last divider.
    /// </summary>
    public Rect linePosition;
    /// <summary>
    /// Scratch rectangle reused for nearly every draw and for building buttons. Steps that change
    /// only x or y rely on the width and height left by the previous step.
    /// </summary>
    public Rect position;
    /// <summary>
    /// Texture-coordinate rect reused to pick each boost icon's quarter of boostsTexturePage.
    /// </summary>
    public Rect sourceRect;
    /// <summary>
    /// GUI.matrix saved before a sold stamp is rotated and scaled, and restored right after it is
    /// drawn.
    /// </summary>
    public Matrix4x4 originalMatrix;
    /// <summary>
    /// Seven entries created in SetupScreen; Update and the transition loop address all seven by
    /// index.
    /// </summary>
    public UIButtonObject[] buttons;
    public UIPaperObject paperBG;
    public UIHeaderStickerObject headerSticker;
    /// <summary>
    /// One text object redrawn many times per OnGUI call, each time with new text, style, anchor
    /// and position.
    /// </summary>
    public UITextObject descriptionText;
    /// <summary>
    /// Prices in coins. A purchase deducts the price, a refund returns the same amount, and a boost
    /// is affordable when userCoins &gt;= its price.
    /// </summary>
    public int wildCardCost;
    public int extraTimeCost;
    public int doubleMultiplierCost;
    public int rewindCost;
    public Texture2D stickerPig;
    public Texture2D buttonBoost;
    public Texture2D boostsTexturePage;
    public Texture2D boostsWhiteBGBox;
    public Texture2D soldTexture;
    public Texture2D stickerPlay;
    public Texture2D buttonPlay;
    public Texture2D coinTexture;
    /// <summary>
    /// Set when back or play is released; it stops the input refresh and switches Update into the
    /// shrink-out sequence.
    /// </summary>
    public bool transitionAway;
    /// <summary>
    /// True while a boost is unaffordable and unowned. CheckWhichBoostCanAfford sets it and resets
    /// that boost's blend and scale so the overlay fades and grows in.
    /// </summary>
    public bool animateCantAffordWildCard;
    public bool animateCantAffordExtraTime;
    public bool animateCantAffordDoubleMultiplier;
    public bool animateCantAffordRewind;
    /// <summary>
    /// Records whether back or play started the transition; read when the shrink finishes to choose
    /// the next screen.
    /// </summary>
    public PowerUpButtonIDs clickedButton;
    /// <summary>
    /// Blend factors from 0 to 1 that drive the grey overlay alpha; each rises by its speed times
    /// deltaTime and is clamped at 1.
    /// </summary>
    public float alphaBlendValueExtraTime;
    public float alphaBlendValueDoubleMultiplier;
    public float alphaBlendValueRewind;
    public float alphaBlendValueWildCard;
    /// <summary>
    /// Growth per second for blend and stamp scale. SetupScreen sets each to 4, so a fade from 0 to
    /// 1 takes about 0.25 s.
    /// </summary>
    public float extraTimeAniSpeed;
    public float doubleMultiplierAniSpeed;
    public float rewindAniSpeed;
    public float wildCardAniSpeed;
    /// <summary>
    /// Scale applied to each row's sold stamp around its centre. It is reset to 0.01 when the
    /// can't-afford animation starts and grows back to 1.
    /// </summary>
    public Vector2 scaleWildCard;
    public Vector2 scaleExtraTime;
    public Vector2 scaleDoubleMultiplier;
    public Vector2 scaleRewind;
    /// <summary>
    /// Target alpha for the grey overlays once fully blended; the grey alpha is this value times
    /// the blend factor.
    /// </summary>
    public float desiredAlphaValue;
    /// <summary>
    /// Side decoration that is updated and drawn each frame and told to transition out together
    /// with the buttons.
    /// </summary>
    public UISideBlocks sideBlocks;
    /// <summary>
    /// Input snapshot from parentScript. During the transition it is no longer refreshed, and its
    /// release flag is cleared each frame.
    /// </summary>
    public UIInputData uiInput;

    /// <summary>
    /// Sets defaults for the layout rects and prices. As public fields of a serialized component,
    /// values saved on the scene object replace these defaults. SetupScreen later reassigns the
    /// counts, colours, speeds and scales, but not the prices.
    /// </summary>
    public GUIPowerUpScript()
    {
        this.MAX_USER_POWERUP = 5;
        this.center = new Vector2(0, 0);
        this.linePosition = new Rect(26, 28, 180, 27);
        this.position = new Rect(26, 28, 180, 27);
        this.wildCardCost = 50;
        this.extraTimeCost = 100;
        this.doubleMultiplierCost = 150;
        this.rewindCost = 250;
    }

    /// <summary>
    /// Draws the screen top to bottom: coin counter, paper and header, then four boost rows, then
    /// the back and play buttons. Each row has a box, title, price, coin, description lines, a
    /// divider, an icon button and an optional overlay. Positions are design coordinates plus the
    /// platform X offset, multiplied by uiScaleFactor. For example, with offset 0 and scale (0.5,
    /// 0.5) the pig sticker lands at x 117.5, y 11.
    /// </summary>
    public virtual void OnGUI()
    {
        // Every event type except layout and repaint returns here, so this method only draws;
        // input is read in Update.
        if (Event.current.type != EventType.Repaint && Event.current.type != EventType.Layout)
            return;
        // Holds the sold stamp texture inside the overlay branches.
        Texture2D texture2D = null;
        GUI.skin = this.taskMgrScript.fennoroSkin;
        this.sideBlocks.Draw(TaskManagerScript.uiSmallWindowWidth, this.taskMgrScript.currentUIStage);
        // The pig sticker and boost button get scaled rects passed straight to
        // Graphics.DrawTexture, without ConvertRectToScreenResolution.
        this.position.x = (float) ((235 + this.taskMgrScript.GetUIPlatformOffsetX()) * (double) TaskManagerScript.uiScaleFactor.x);
        this.position.y = (float) (22 * (double) TaskManagerScript.uiScaleFactor.y);
        this.position.width = (float) (this.stickerPig.width * (double) TaskManagerScript.uiScaleFactor.x);
        this.position.height = (float) (this.stickerPig.height * (double) TaskManagerScript.uiScaleFactor.y);
        Graphics.DrawTexture(this.position, this.stickerPig);
        this.position.x = (float) ((67 + this.taskMgrScript.GetUIPlatformOffsetX()) * (double) TaskManagerScript.uiScaleFactor.x);
        this.position.width = (float) (this.buttonBoost.width * (double) TaskManagerScript.uiScaleFactor.x);
        this.position.height = (float) (this.buttonBoost.height * (double) TaskManagerScript.uiScaleFactor.y);
        Graphics.DrawTexture(this.position, this.buttonBoost);
        // Moves 84 units right of the boost button's left edge for the coin counter; y still holds
        // the pig sticker's 22, and width and height still hold the boost button's size.
        this.position.x = (float) ((double) this.position.x + 84 * (double) TaskManagerScript.uiScaleFactor.x);
        // The vertical nudge is scaled by uiScaleFactor.y, so it shrinks or grows with vertical
        // scale.
        this.position.y = (float) ((double) this.position.y + -8 * (double) TaskManagerScript.uiScaleFactor.y);
        // The coin counter is string.Empty plus the integer through Boo's runtime addition, which
        // yields the number as text, drawn centred in the boost button's area.
        this.descriptionText.m_style = TextStyle.DROP_SHADOW;
        // Here the rectangle is assigned to m_position directly, while every later text draw goes
        // through SetPosition.
        this.descriptionText.m_position = this.position;
        this.descriptionText.m_anchor = TextAnchor.MiddleCenter;
        this.descriptionText.m_text = RuntimeServices.op_Addition(string.Empty, (object) this.userCoins);
        this.descriptionText.Draw();
        // The paper and header were built with their positions in SetupScreen and only need
        // drawing.
        this.paperBG.Draw();
        this.headerSticker.Draw();
        // Wild card row: the background box starts at y 266, and the title is placed 136 units
        // right of and 56 units above the box's corner.
        this.position.x = (float) ((68 + this.taskMgrScript.GetUIPlatformOffsetX()) * (double) TaskManagerScript.uiScaleFactor.x);
        this.position.y = (float) (266 * (double) TaskManagerScript.uiScaleFactor.y);
        this.position.width = (float) (this.boostsWhiteBGBox.width * (double) TaskManagerScript.uiScaleFactor.x);
        this.position.height = (float) (this.boostsWhiteBGBox.height * (double) TaskManagerScript.uiScaleFactor.y);
        Graphics.DrawTexture(Controls.ConvertRectToScreenResolution(this.position), this.boostsWhiteBGBox);
        this.position.x = (float) ((double) this.position.x + 136 * (double) TaskManagerScript.uiScaleFactor.x);
        this.position.y = (float) ((double) this.position.y + -56 * (double) TaskManagerScript.uiScaleFactor.y);
        this.position.width = (float) (500 * (double) TaskManagerScript.uiScaleFactor.x);
        this.descriptionText.m_style = TextStyle.DROP_SHADOW;
        this.descriptionText.SetPosition(this.position);
        this.descriptionText.m_anchor = TextAnchor.MiddleLeft;
        this.descriptionText.m_text = "Wildcard";
        this.descriptionText.Draw();
        // The price text sits at fixed design coordinates rather than relative to the box.
        this.position.x = (float) ((504 + this.taskMgrScript.GetUIPlatformOffsetX()) * (double) TaskManagerScript.uiScaleFactor.x);
        this.position.y = (float) (211 * (double) TaskManagerScript.uiScaleFactor.y);
        this.descriptionText.m_style = TextStyle.BLACK;
        this.descriptionText.SetPosition(this.position);
        this.descriptionText.m_anchor = TextAnchor.MiddleLeft;
        this.descriptionText.m_text = RuntimeServices.op_Addition(string.Empty, (object) this.wildCardCost);
        this.descriptionText.Draw();
        // The coin next to the price also adds GetUIPositionOffsetX and GetUIPositionOffsetY after
        // scaling, and is drawn without ConvertRectToScreenResolution.
        this.position.x = (float) ((549 + this.taskMgrScript.GetUIPlatformOffsetX()) * (double) TaskManagerScript.uiScaleFactor.x + (double) this.taskMgrScript.GetUIPositionOffsetX());
        this.position.y = (float) (262 * (double) TaskManagerScript.uiScaleFactor.y + (double) this.taskMgrScript.GetUIPositionOffsetY());
        this.position.width = (float) (this.coinTexture.width * (double) TaskManagerScript.uiScaleFactor.x);
        this.position.height = (float) (this.coinTexture.height * (double) TaskManagerScript.uiScaleFactor.y);
        Graphics.DrawTexture(this.position, this.coinTexture);
        this.position.x = (float) ((204 + this.taskMgrScript.GetUIPlatformOffsetX()) * (double) TaskManagerScript.uiScaleFactor.x);
        this.position.y = (float) (244 * (double) TaskManagerScript.uiScaleFactor.y);
        this.position.width = (float) (500 * (double) TaskManagerScript.uiScaleFactor.x);
        this.position.height = (float) (this.boostsWhiteBGBox.height * (double) TaskManagerScript.uiScaleFactor.y);
        this.descriptionText.m_style = TextStyle.BLACK;
        this.descriptionText.SetPosition(this.position);
        this.descriptionText.m_anchor = TextAnchor.MiddleLeft;
        this.descriptionText.m_text = "Can act as ANY";
        this.descriptionText.Draw();
        this.position.y = (float) ((double) this.position.y + 34 * (double) TaskManagerScript.uiScaleFactor.y);
        this.descriptionText.m_style = TextStyle.BLACK;
        this.descriptionText.SetPosition(this.position);
        this.descriptionText.m_anchor = TextAnchor.MiddleLeft;
        this.descriptionText.m_text = "color block!";
        this.descriptionText.Draw();
        // Divider under the row, drawn with an empty source rect and zero borders. On the first
        // frame, linePosition still carries the constructor's x, width and height; on later frames
        // it carries the values set before the rewind row's divider.
        this.linePosition.y = (float) (815 * (double) TaskManagerScript.uiScaleFactor.y);
        Graphics.DrawTexture(Controls.ConvertRectToScreenResolution(this.linePosition), this.boostsWhiteBGBox, new Rect(0, 0, 0, 0), 0, 0, 0, 0);
        // The icon button is drawn before the overlay, so the tint and stamp cover it.
        this.buttons[4].Draw();
        // The row gets an overlay when the boost is owned or unaffordable; an affordable, unowned
        // row stays plain. Example: 40 coins and no wild card gives the grey overlay, while owning
        // one gives the green overlay plus the sold stamp whatever the balance.
        if (this.numberWildCard > 0 || this.userCoins < this.wildCardCost)
        {
            this.position.x = (float) ((68 + this.taskMgrScript.GetUIPlatformOffsetX()) * (double) TaskManagerScript.uiScaleFactor.x);
            this.position.y = (float) (256 * (double) TaskManagerScript.uiScaleFactor.y);
            this.position.width = (float) (506 * (double) TaskManagerScript.uiScaleFactor.x);
            this.position.height = (float) (140 * (double) TaskManagerScript.uiScaleFactor.y);
            // The overlay covers 506 by 140 design units starting 10 units above the box. The tint
            // passed last is green when owned and the animated grey otherwise.
            Graphics.DrawTexture(Controls.ConvertRectToScreenResolution(this.position), this.boostsWhiteBGBox, new Rect(0.5f, 0.5f, 0, 0), 0, 0, 0, 0, this.numberWildCard <= 0 ? this.alphaGreyWildCard : this.alphaGreen);
            if (this.numberWildCard > 0)
            {
                // The matrix is saved so the rotation and scale around the stamp centre affect
                // only the stamp.
                this.originalMatrix = GUI.matrix;
                texture2D = this.soldTexture;
                // The stamp is centred at design point (321, 326) by subtracting half the texture
                // size; for example, a 100-wide stamp with offset 0 starts at x 271 before
                // scaling.
                this.position.x = (float) ((321 - 0.5f * (double) texture2D.width + this.taskMgrScript.GetUIPlatformOffsetX()) * (double) TaskManagerScript.uiScaleFactor.x);
                this.position.y = (float) ((326 - 0.5f * (double) texture2D.height) * (double) TaskManagerScript.uiScaleFactor.y);
                this.position.width = (float) (texture2D.width * (double) TaskManagerScript.uiScaleFactor.x);
                this.position.height = (float) (texture2D.height * (double) TaskManagerScript.uiScaleFactor.y);
                this.center.x = (float) ((double) this.position.x + (double) this.position.width / 2);
                this.center.y = (float) ((double) this.position.y + (double) this.position.height / 2);
                // Rotates the stamp by -4.4 degrees, the same angle given to the header sticker.
                // scaleWildCard stays 1 unless the can't-afford animation reset it.
                GUIUtility.RotateAroundPivot(-4.4f, Controls.ConvertVectorToScreenResolution(this.center));
                GUIUtility.ScaleAroundPivot(this.scaleWildCard, Controls.ConvertVectorToScreenResolution(this.center));
                Graphics.DrawTexture(Controls.ConvertRectToScreenResolution(this.position), texture2D);
                // Restored before any later drawing so the next row is not rotated.
                GUI.matrix = this.originalMatrix;
            }
        }
        // Extra time row: the same layout as the wild card row, roughly 140 units lower, with each
        // offset set separately and the title 58 units above the box.
        this.position.x = (float) ((68 + this.taskMgrScript.GetUIPlatformOffsetX()) * (double) TaskManagerScript.uiScaleFactor.x);
        this.position.y = (float) (405 * (double) TaskManagerScript.uiScaleFactor.y);
        this.position.width = (float) (this.boostsWhiteBGBox.width * (double) TaskManagerScript.uiScaleFactor.x);
        this.position.height = (float) (this.boostsWhiteBGBox.height * (double) TaskManagerScript.uiScaleFactor.y);
        Graphics.DrawTexture(Controls.ConvertRectToScreenResolution(this.position), this.boostsWhiteBGBox);
        this.position.x = (float) ((double) this.position.x + 136 * (double) TaskManagerScript.uiScaleFactor.x);
        this.position.y = (float) ((double) this.position.y + -58 * (double) TaskManagerScript.uiScaleFactor.y);
        this.position.width = (float) (500 * (double) TaskManagerScript.uiScaleFactor.x);
        this.descriptionText.m_style = TextStyle.DROP_SHADOW;
        this.descriptionText.SetPosition(this.position);
        this.descriptionText.m_anchor = TextAnchor.MiddleLeft;
        this.descriptionText.m_text = "Extra time";
        this.descriptionText.Draw();
        this.position.x = (float) ((480 + this.taskMgrScript.GetUIPlatformOffsetX()) * (double) TaskManagerScript.uiScaleFactor.x);
        this.position.y = (float) (354 * (double) TaskManagerScript.uiScaleFactor.y);
        this.descriptionText.m_style = TextStyle.BLACK;
        this.descriptionText.SetPosition(this.position);
        this.descriptionText.m_anchor = TextAnchor.MiddleLeft;
        this.descriptionText.m_text = RuntimeServices.op_Addition(string.Empty, (object) this.extraTimeCost);
        this.descriptionText.Draw();
        this.position.x = (float) ((549 + this.taskMgrScript.GetUIPlatformOffsetX()) * (double) TaskManagerScript.uiScaleFactor.x + (double) this.taskMgrScript.GetUIPositionOffsetX());
        this.position.y = (float) (406 * (double) TaskManagerScript.uiScaleFactor.y + (double) this.taskMgrScript.GetUIPositionOffsetY());
        this.position.width = (float) (this.coinTexture.width * (double) TaskManagerScript.uiScaleFactor.x);
        this.position.height = (float) (this.coinTexture.height * (double) TaskManagerScript.uiScaleFactor.y);
        Graphics.DrawTexture(this.position, this.coinTexture);
        this.position.x = (float) ((204 + this.taskMgrScript.GetUIPlatformOffsetX()) * (double) TaskManagerScript.uiScaleFactor.x);
        this.position.y = (float) (381 * (double) TaskManagerScript.uiScaleFactor.y);
        this.position.width = (float) (500 * (double) TaskManagerScript.uiScaleFactor.x);
        this.position.height = (float) (this.boostsWhiteBGBox.height * (double) TaskManagerScript.uiScaleFactor.y);
        this.descriptionText.m_style = TextStyle.BLACK;
        this.descriptionText.SetPosition(this.position);
        this.descriptionText.m_anchor = TextAnchor.MiddleLeft;
        this.descriptionText.m_text = "Add 30 seconds to";
        this.descriptionText.Draw();
        this.position.y = (float) ((double) this.position.y + 34 * (double) TaskManagerScript.uiScaleFactor.y);
        this.descriptionText.m_style = TextStyle.BLACK;
        this.descriptionText.SetPosition(this.position);
        this.descriptionText.m_anchor = TextAnchor.MiddleLeft;
        this.descriptionText.m_text = "your game time!";
        this.descriptionText.Draw();
        // Divider for this row at y 535.
        this.linePosition.y = (float) (535 * (double) TaskManagerScript.uiScaleFactor.y);
        Graphics.DrawTexture(Controls.ConvertRectToScreenResolution(this.linePosition), this.boostsWhiteBGBox, new Rect(0, 0, 0, 0), 0, 0, 0, 0);
        this.buttons[3].Draw();
        // Same overlay rule as the wild card row, using the extra time count and price.
        if (this.numberExtraTime > 0 || this.userCoins < this.extraTimeCost)
        {
            this.position.x = (float) ((68 + this.taskMgrScript.GetUIPlatformOffsetX()) * (double) TaskManagerScript.uiScaleFactor.x);
            this.position.y = (float) (396 * (double) TaskManagerScript.uiScaleFactor.y);
            this.position.width = (float) (506 * (double) TaskManagerScript.uiScaleFactor.x);
            this.position.height = (float) (140 * (double) TaskManagerScript.uiScaleFactor.y);
            Graphics.DrawTexture(Controls.ConvertRectToScreenResolution(this.position), this.boostsWhiteBGBox, new Rect(0.5f, 0.5f, 0, 0), 0, 0, 0, 0, this.numberExtraTime <= 0 ? this.alphaGreyExtraTime : this.alphaGreen);
            if (this.numberExtraTime > 0)
            {
                this.originalMatrix = GUI.matrix;
                texture2D = this.soldTexture;
                this.position.x = (float) ((321 - 0.5f * (double) texture2D.width + this.taskMgrScript.GetUIPlatformOffsetX()) * (double) TaskManagerScript.uiScaleFactor.x);
                // Stamp centre for this row is y 466.
                this.position.y = (float) ((466 - 0.5f * (double) texture2D.height) * (double) TaskManagerScript.uiScaleFactor.y);
                this.position.width = (float) (texture2D.width * (double) TaskManagerScript.uiScaleFactor.x);
                this.position.height = (float) (texture2D.height * (double) TaskManagerScript.uiScaleFactor.y);
                this.center.x = (float) ((double) this.position.x + (double) this.position.width / 2);
                this.center.y = (float) ((double) this.position.y + (double) this.position.height / 2);
                GUIUtility.RotateAroundPivot(-4.4f, Controls.ConvertVectorToScreenResolution(this.center));
                GUIUtility.ScaleAroundPivot(this.scaleExtraTime, Controls.ConvertVectorToScreenResolution(this.center));
                Graphics.DrawTexture(Controls.ConvertRectToScreenResolution(this.position), texture2D);
                GUI.matrix = this.originalMatrix;
            }
        }
        // Double multiplier row, the same pattern with the box at y 547 and the stamp centred at y
        // 606.
        this.position.x = (float) ((68 + this.taskMgrScript.GetUIPlatformOffsetX()) * (double) TaskManagerScript.uiScaleFactor.x);
        this.position.y = (float) (547 * (double) TaskManagerScript.uiScaleFactor.y);
        this.position.width = (float) (this.boostsWhiteBGBox.width * (double) TaskManagerScript.uiScaleFactor.x);
        this.position.height = (float) (this.boostsWhiteBGBox.height * (double) TaskManagerScript.uiScaleFactor.y);
        Graphics.DrawTexture(Controls.ConvertRectToScreenResolution(this.position), this.boostsWhiteBGBox);
        this.position.x = (float) ((double) this.position.x + 136 * (double) TaskManagerScript.uiScaleFactor.x);
        this.position.y = (float) ((double) this.position.y + -58 * (double) TaskManagerScript.uiScaleFactor.y);
        this.position.width = (float) (500 * (double) TaskManagerScript.uiScaleFactor.x);
        this.descriptionText.m_style = TextStyle.DROP_SHADOW;
        this.descriptionText.SetPosition(this.position);
        this.descriptionText.m_anchor = TextAnchor.MiddleLeft;
        this.descriptionText.m_text = "Combo bonus";
        this.descriptionText.Draw();
        this.position.x = (float) ((480 + this.taskMgrScript.GetUIPlatformOffsetX()) * (double) TaskManagerScript.uiScaleFactor.x);
        this.position.y = (float) (494 * (double) TaskManagerScript.uiScaleFactor.y);
        this.descriptionText.m_style = TextStyle.BLACK;
        this.descriptionText.SetPosition(this.position);
        this.descriptionText.m_anchor = TextAnchor.MiddleLeft;
        this.descriptionText.m_text = RuntimeServices.op_Addition(string.Empty, (object) this.doubleMultiplierCost);
        this.descriptionText.Draw();
        this.position.x = (float) ((549 + this.taskMgrScript.GetUIPlatformOffsetX()) * (double) TaskManagerScript.uiScaleFactor.x + (double) this.taskMgrScript.GetUIPositionOffsetX());
        this.position.y = (float) (545 * (double) TaskManagerScript.uiScaleFactor.y + (double) this.taskMgrScript.GetUIPositionOffsetY());
        this.position.width = (float) (this.coinTexture.width * (double) TaskManagerScript.uiScaleFactor.x);
        this.position.height = (float) (this.coinTexture.height * (double) TaskManagerScript.uiScaleFactor.y);
        Graphics.DrawTexture(this.position, this.coinTexture);
        this.position.x = (float) ((204 + this.taskMgrScript.GetUIPlatformOffsetX()) * (double) TaskManagerScript.uiScaleFactor.x);
        this.position.y = (float) (523 * (double) TaskManagerScript.uiScaleFactor.y);
        this.position.width = (float) (500 * (double) TaskManagerScript.uiScaleFactor.x);
        this.position.height = (float) (this.boostsWhiteBGBox.height * (double) TaskManagerScript.uiScaleFactor.y);
        this.descriptionText.m_style = TextStyle.BLACK;
        this.descriptionText.SetPosition(this.position);
        this.descriptionText.m_anchor = TextAnchor.MiddleLeft;
        this.descriptionText.m_text = "Increase your combo";
        this.descriptionText.Draw();
        this.position.y = (float) ((double) this.position.y + 34 * (double) TaskManagerScript.uiScaleFactor.y);
        this.descriptionText.m_style = TextStyle.BLACK;
        this.descriptionText.SetPosition(this.position);
        this.descriptionText.m_anchor = TextAnchor.MiddleLeft;
        this.descriptionText.m_text = "by two!";
        this.descriptionText.Draw();
        this.linePosition.y = (float) (675 * (double) TaskManagerScript.uiScaleFactor.y);
        Graphics.DrawTexture(Controls.ConvertRectToScreenResolution(this.linePosition), this.boostsWhiteBGBox, new Rect(0, 0, 0, 0), 0, 0, 0, 0);
        this.buttons[2].Draw();
        // Overlay appears when a double multiplier is owned or its 150-coin default price is out
        // of reach.
        if (this.numberDoubleMultiplier > 0 || this.userCoins < this.doubleMultiplierCost)
        {
            this.position.x = (float) ((68 + this.taskMgrScript.GetUIPlatformOffsetX()) * (double) TaskManagerScript.uiScaleFactor.x);
            this.position.y = (float) (537 * (double) TaskManagerScript.uiScaleFactor.y);
            this.position.width = (float) (506 * (double) TaskManagerScript.uiScaleFactor.x);
            this.position.height = (float) (140 * (double) TaskManagerScript.uiScaleFactor.y);
            Graphics.DrawTexture(Controls.ConvertRectToScreenResolution(this.position), this.boostsWhiteBGBox, new Rect(0.5f, 0.5f, 0, 0), 0, 0, 0, 0, this.numberDoubleMultiplier <= 0 ? this.alphaGreyDoubleMultiplier : this.alphaGreen);
            if (this.numberDoubleMultiplier > 0)
            {
                this.originalMatrix = GUI.matrix;
                texture2D = this.soldTexture;
                this.position.x = (float) ((321 - 0.5f * (double) texture2D.width + this.taskMgrScript.GetUIPlatformOffsetX()) * (double) TaskManagerScript.uiScaleFactor.x);
                this.position.y = (float) ((606 - 0.5f * (double) texture2D.height) * (double) TaskManagerScript.uiScaleFactor.y);
                this.position.width = (float) (texture2D.width * (double) TaskManagerScript.uiScaleFactor.x);
                this.position.height = (float) (texture2D.height * (double) TaskManagerScript.uiScaleFactor.y);
                this.center.x = (float) ((double) this.position.x + (double) this.position.width / 2);
                this.center.y = (float) ((double) this.position.y + (double) this.position.height / 2);
                GUIUtility.RotateAroundPivot(-4.4f, Controls.ConvertVectorToScreenResolution(this.center));
                GUIUtility.ScaleAroundPivot(this.scaleDoubleMultiplier, Controls.ConvertVectorToScreenResolution(this.center));
                Graphics.DrawTexture(Controls.ConvertRectToScreenResolution(this.position), texture2D);
                GUI.matrix = this.originalMatrix;
            }
        }
        // Rewind row with the box at y 685; its description runs to three lines instead of two.
        this.position.x = (float) ((68 + this.taskMgrScript.GetUIPlatformOffsetX()) * (double) TaskManagerScript.uiScaleFactor.x);
        this.position.y = (float) (685 * (double) TaskManagerScript.uiScaleFactor.y);
        this.position.width = (float) (this.boostsWhiteBGBox.width * (double) TaskManagerScript.uiScaleFactor.x);
        this.position.height = (float) (this.boostsWhiteBGBox.height * (double) TaskManagerScript.uiScaleFactor.y);
        Graphics.DrawTexture(Controls.ConvertRectToScreenResolution(this.position), this.boostsWhiteBGBox);
        this.position.x = (float) ((double) this.position.x + 136 * (double) TaskManagerScript.uiScaleFactor.x);
        this.position.y = (float) ((double) this.position.y + -56 * (double) TaskManagerScript.uiScaleFactor.y);
        this.position.width = (float) (500 * (double) TaskManagerScript.uiScaleFactor.x);
        this.descriptionText.m_style = TextStyle.DROP_SHADOW;
        this.descriptionText.SetPosition(this.position);
        this.descriptionText.m_anchor = TextAnchor.MiddleLeft;
        this.descriptionText.m_text = "Rewind";
        this.descriptionText.Draw();
        this.position.x = (float) ((480 + this.taskMgrScript.GetUIPlatformOffsetX()) * (double) TaskManagerScript.uiScaleFactor.x);
        this.position.y = (float) (633 * (double) TaskManagerScript.uiScaleFactor.y);
        this.descriptionText.m_style = TextStyle.BLACK;
        this.descriptionText.SetPosition(this.position);
        this.descriptionText.m_anchor = TextAnchor.MiddleLeft;
        this.descriptionText.m_text = RuntimeServices.op_Addition(string.Empty, (object) this.rewindCost);
        this.descriptionText.Draw();
        this.position.x = (float) ((549 + this.taskMgrScript.GetUIPlatformOffsetX()) * (double) TaskManagerScript.uiScaleFactor.x + (double) this.taskMgrScript.GetUIPositionOffsetX());
        this.position.y = (float) (685 * (double) TaskManagerScript.uiScaleFactor.y + (double) this.taskMgrScript.GetUIPositionOffsetY());
        this.position.width = (float) (this.coinTexture.width * (double) TaskManagerScript.uiScaleFactor.x);
        this.position.height = (float) (this.coinTexture.height * (double) TaskManagerScript.uiScaleFactor.y);
        Graphics.DrawTexture(this.position, this.coinTexture);
        this.position.x = (float) ((204 + this.taskMgrScript.GetUIPlatformOffsetX()) * (double) TaskManagerScript.uiScaleFactor.x);
        this.position.y = (float) (663 * (double) TaskManagerScript.uiScaleFactor.y);
        this.position.width = (float) (500 * (double) TaskManagerScript.uiScaleFactor.x);
        this.position.height = (float) (this.boostsWhiteBGBox.height * (double) TaskManagerScript.uiScaleFactor.y);
        this.descriptionText.m_style = TextStyle.BLACK;
        this.descriptionText.SetPosition(this.position);
        this.descriptionText.m_anchor = TextAnchor.MiddleLeft;
        this.descriptionText.m_text = "Tower collapsed?";
        this.descriptionText.Draw();
        this.position.y = (float) ((double) this.position.y + 34 * (double) TaskManagerScript.uiScaleFactor.y);
        this.descriptionText.m_style = TextStyle.BLACK;
        this.descriptionText.SetPosition(this.position);
        this.descriptionText.m_anchor = TextAnchor.MiddleLeft;
        this.descriptionText.m_text = "Rewind time to";
        this.descriptionText.Draw();
        this.position.y = (float) ((double) this.position.y + 34 * (double) TaskManagerScript.uiScaleFactor.y);
        this.descriptionText.m_style = TextStyle.BLACK;
        this.descriptionText.SetPosition(this.position);
        this.descriptionText.m_anchor = TextAnchor.MiddleLeft;
        this.descriptionText.m_text = "try again!";
        this.descriptionText.Draw();
        // Gives linePosition its final x, width and height (506 by 4 design units from x 68),
        // which the earlier dividers reuse on following frames.
        this.linePosition.x = (float) ((68 + this.taskMgrScript.GetUIPlatformOffsetX()) * (double) TaskManagerScript.uiScaleFactor.x);
        this.linePosition.y = (float) (395 * (double) TaskManagerScript.uiScaleFactor.y);
        this.linePosition.width = (float) (506 * (double) TaskManagerScript.uiScaleFactor.x);
        this.linePosition.height = (float) (4 * (double) TaskManagerScript.uiScaleFactor.y);
        Graphics.DrawTexture(Controls.ConvertRectToScreenResolution(this.linePosition), this.boostsWhiteBGBox, new Rect(0, 0, 0, 0), 0, 0, 0, 0);
        this.buttons[1].Draw();
        // Overlay rule for rewind; its stamp is centred at y 746.
        if (this.numberRewind > 0 || this.userCoins < this.rewindCost)
        {
            this.position.x = (float) ((68 + this.taskMgrScript.GetUIPlatformOffsetX()) * (double) TaskManagerScript.uiScaleFactor.x);
            this.position.y = (float) (676 * (double) TaskManagerScript.uiScaleFactor.y);
            this.position.width = (float) (506 * (double) TaskManagerScript.uiScaleFactor.x);
            this.position.height = (float) (140 * (double) TaskManagerScript.uiScaleFactor.y);
            Graphics.DrawTexture(Controls.ConvertRectToScreenResolution(this.position), this.boostsWhiteBGBox, new Rect(0.5f, 0.5f, 0, 0), 0, 0, 0, 0, this.numberRewind <= 0 ? this.alphaGreyRewind : this.alphaGreen);
            if (this.numberRewind > 0)
            {
                this.originalMatrix = GUI.matrix;
                texture2D = this.soldTexture;
                this.position.x = (float) ((321 - 0.5f * (double) texture2D.width + this.taskMgrScript.GetUIPlatformOffsetX()) * (double) TaskManagerScript.uiScaleFactor.x);
                this.position.y = (float) ((746 - 0.5f * (double) texture2D.height) * (double) TaskManagerScript.uiScaleFactor.y);
                this.position.width = (float) (texture2D.width * (double) TaskManagerScript.uiScaleFactor.x);
                this.position.height = (float) (texture2D.height * (double) TaskManagerScript.uiScaleFactor.y);
                this.center.x = (float) ((double) this.position.x + (double) this.position.width / 2);
                this.center.y = (float) ((double) this.position.y + (double) this.position.height / 2);
                GUIUtility.RotateAroundPivot(-4.4f, Controls.ConvertVectorToScreenResolution(this.center));
                GUIUtility.ScaleAroundPivot(this.scaleRewind, Controls.ConvertVectorToScreenResolution(this.center));
                Graphics.DrawTexture(Controls.ConvertRectToScreenResolution(this.position), texture2D);
                GUI.matrix = this.originalMatrix;
            }
        }
        // Back and play buttons are drawn last, on top of the rows.
        this.buttons[0].Draw();
        this.buttons[5].Draw();
    }

    /// <summary>
    /// Decides for each boost whether the grey can't-afford animation should run. It starts only on
    /// the change into unaffordable-and-unowned, resetting the blend to 0 and the stamp scale to
    /// 0.01, so repeated calls while still unaffordable do not restart the fade. The flag clears
    /// only when coins reach the price; an unaffordable but owned boost keeps its flag unchanged.
    /// Example: 120 coins with nothing owned starts double multiplier (150) and rewind (250) and
    /// clears wild card and extra time.
    /// </summary>
    public virtual void CheckWhichBoostCanAfford()
    {
        if (!this.animateCantAffordWildCard && this.userCoins < this.wildCardCost && this.numberWildCard < 1)
        {
            this.animateCantAffordWildCard = true;
            this.alphaBlendValueWildCard = 0;
            this.scaleWildCard.x = 0.01f;
            this.scaleWildCard.y = 0.01f;
        }
        else if (this.userCoins >= this.wildCardCost)
            this.animateCantAffordWildCard = false;
        if (!this.animateCantAffordExtraTime && this.userCoins < this.extraTimeCost && this.numberExtraTime < 1)
        {
            this.animateCantAffordExtraTime = true;
            this.alphaBlendValueExtraTime = 0;
            this.scaleExtraTime.x = 0.01f;
            this.scaleExtraTime.y = 0.01f;
        }
        else if (this.userCoins >= this.extraTimeCost)
            this.animateCantAffordExtraTime = false;
        if (!this.animateCantAffordDoubleMultiplier && this.userCoins < this.doubleMultiplierCost && this.numberDoubleMultiplier < 1)
        {
            this.animateCantAffordDoubleMultiplier = true;
            this.alphaBlendValueDoubleMultiplier = 0;
            this.scaleDoubleMultiplier.x = 0.01f;
            this.scaleDoubleMultiplier.y = 0.01f;
        }
        else if (this.userCoins >= this.doubleMultiplierCost)
            this.animateCantAffordDoubleMultiplier = false;
        if (!this.animateCantAffordRewind && this.userCoins < this.rewindCost && this.numberRewind < 1)
        {
            this.animateCantAffordRewind = true;
            this.alphaBlendValueRewind = 0;
            this.scaleRewind.x = 0.01f;
            this.scaleRewind.y = 0.01f;
        }
        else if (this.userCoins >= this.rewindCost)
            this.animateCantAffordRewind = false;
    }

    /// <summary>
    /// Each frame this updates the side blocks, refreshes input unless the screen is leaving, gives
    /// press feedback, applies purchases and refunds on release, and advances the can't-afford
    /// animations. It then either runs the shrink-out and leaves, or runs the idle shake
    /// animations.
    /// </summary>
    public virtual void Update()
    {
        // The side blocks get the input held from the previous frame, because uiInput is refreshed
        // only on the next line.
        this.sideBlocks.Update(this.uiInput);
        if (!this.transitionAway)
            this.uiInput = this.parentScript.GetUIInputData();
        // Press feedback calls Check with false only for boosts that could be bought or refunded,
        // so greyed rows don't react to a touch.
        if (this.uiInput.m_pressed || this.uiInput.m_touching)
        {
            if (this.userCoins >= this.rewindCost || this.numberRewind > 0)
                this.buttons[1].Check(this.uiInput.m_position, false);
            if (this.userCoins >= this.doubleMultiplierCost || this.numberDoubleMultiplier > 0)
                this.buttons[2].Check(this.uiInput.m_position, false);
            if (this.userCoins >= this.extraTimeCost || this.numberExtraTime > 0)
                this.buttons[3].Check(this.uiInput.m_position, false);
            if (this.userCoins >= this.wildCardCost || this.numberWildCard > 0)
                this.buttons[4].Check(this.uiInput.m_position, false);
            this.buttons[0].Check(this.uiInput.m_position, false);
            this.buttons[5].Check(this.uiInput.m_position, false);
        }
        // Release handling. Buying needs the coins and a count below 1; otherwise a hit on an
        // owned boost refunds it. Example: with 300 coins, tapping rewind leaves 50 coins and
        // numberRewind 1, and tapping again restores 300 and 0. Rows are handled in the order
        // rewind, double multiplier, extra time, wild card, and a purchase lowers the coins seen
        // by the rows after it.
        if (this.uiInput.m_released)
        {
            if (this.userCoins >= this.rewindCost && this.numberRewind < 1)
            {
                if (this.buttons[1].Check(this.uiInput.m_position, true))
                {
                    this.userCoins = checked (this.userCoins - this.rewindCost);
                    this.numberRewind = checked (this.numberRewind + 1);
                    // The logged value is the ProfileManager slot plus one: rewind 4, double
                    // multiplier 1, extra time 3, wild card 2.
                    StatLog.LogStat(EStatItem.BOOST_BOUGHT, 4);
                }
            }
            else if (this.numberRewind > 0 && this.buttons[1].Check(this.uiInput.m_position, true))
            {
                this.userCoins = checked (this.userCoins + this.rewindCost);
                this.numberRewind = checked (this.numberRewind - 1);
            }
            if (this.userCoins >= this.doubleMultiplierCost && this.numberDoubleMultiplier < 1)
            {
                if (this.buttons[2].Check(this.uiInput.m_position, true))
                {
                    this.userCoins = checked (this.userCoins - this.doubleMultiplierCost);
                    this.numberDoubleMultiplier = checked (this.numberDoubleMultiplier + 1);
                    StatLog.LogStat(EStatItem.BOOST_BOUGHT, 1);
                }
            }
            else if (this.numberDoubleMultiplier > 0 && this.buttons[2].Check(this.uiInput.m_position, true))
            {
                this.userCoins = checked (this.userCoins + this.doubleMultiplierCost);
                this.numberDoubleMultiplier = checked (this.numberDoubleMultiplier - 1);
            }
            if (this.userCoins >= this.extraTimeCost && this.numberExtraTime < 1)
            {
                if (this.buttons[3].Check(this.uiInput.m_position, true))
                {
                    this.userCoins = checked (this.userCoins - this.extraTimeCost);
                    this.numberExtraTime = checked (this.numberExtraTime + 1);
                    StatLog.LogStat(EStatItem.BOOST_BOUGHT, 3);
                }
            }
            else if (this.numberExtraTime > 0 && this.buttons[3].Check(this.uiInput.m_position, true))
            {
                this.userCoins = checked (this.userCoins + this.extraTimeCost);
                this.numberExtraTime = checked (this.numberExtraTime - 1);
            }
            if (this.userCoins >= this.wildCardCost && this.numberWildCard < 1)
            {
                if (this.buttons[4].Check(this.uiInput.m_position, true))
                {
                    this.userCoins = checked (this.userCoins - this.wildCardCost);
                    this.numberWildCard = checked (this.numberWildCard + 1);
                    StatLog.LogStat(EStatItem.BOOST_BOUGHT, 2);
                }
            }
            else if (this.numberWildCard > 0 && this.buttons[4].Check(this.uiInput.m_position, true))
            {
                this.userCoins = checked (this.userCoins + this.wildCardCost);
                this.numberWildCard = checked (this.numberWildCard - 1);
            }
            // Back and play have no price. Either starts the transition and records which was hit;
            // if both report a hit, play is the value kept.
            if (this.buttons[0].Check(this.uiInput.m_position, true))
            {
                this.transitionAway = true;
                this.clickedButton = PowerUpButtonIDs.BACK;
            }
            if (this.buttons[5].Check(this.uiInput.m_position, true))
            {
                this.transitionAway = true;
                this.clickedButton = PowerUpButtonIDs.PLAY_TEXT;
            }
            // Re-evaluated after every release so the overlays follow the new balance.
            this.CheckWhichBoostCanAfford();
        }
        // Each running can't-afford animation raises its blend and stamp scale by speed times
        // deltaTime, clamped at 1, and sets the grey alpha to desiredAlphaValue times the blend.
        // At speed 4 and 60 fps each frame adds about 0.067, so both the fade and the stamp growth
        // from 0.01 finish after about 15 frames.
        if (this.animateCantAffordExtraTime)
        {
            this.alphaBlendValueExtraTime = this.alphaBlendValueExtraTime + this.extraTimeAniSpeed * Time.deltaTime;
            if ((double) this.alphaBlendValueExtraTime > 1)
                this.alphaBlendValueExtraTime = 1f;
            this.alphaGreyExtraTime.a = this.desiredAlphaValue * this.alphaBlendValueExtraTime;
            this.scaleExtraTime.x = this.scaleExtraTime.x + this.extraTimeAniSpeed * Time.deltaTime;
            this.scaleExtraTime.y = this.scaleExtraTime.y + this.extraTimeAniSpeed * Time.deltaTime;
            if ((double) this.scaleExtraTime.x > 1)
                this.scaleExtraTime.x = 1f;
            if ((double) this.scaleExtraTime.y > 1)
                this.scaleExtraTime.y = 1f;
        }
        if (this.animateCantAffordDoubleMultiplier)
        {
            this.alphaBlendValueDoubleMultiplier = this.alphaBlendValueDoubleMultiplier + this.doubleMultiplierAniSpeed * Time.deltaTime;
            if ((double) this.alphaBlendValueDoubleMultiplier > 1)
                this.alphaBlendValueDoubleMultiplier = 1f;
            this.alphaGreyDoubleMultiplier.a = this.desiredAlphaValue * this.alphaBlendValueDoubleMultiplier;
            this.scaleDoubleMultiplier.x = this.scaleDoubleMultiplier.x + this.doubleMultiplierAniSpeed * Time.deltaTime;
            this.scaleDoubleMultiplier.y = this.scaleDoubleMultiplier.y + this.doubleMultiplierAniSpeed * Time.deltaTime;
            if ((double) this.scaleDoubleMultiplier.x > 1)
                this.scaleDoubleMultiplier.x = 1f;
            if ((double) this.scaleDoubleMultiplier.y > 1)
                this.scaleDoubleMultiplier.y = 1f;
        }
        if (this.animateCantAffordRewind)
        {
            this.alphaBlendValueRewind = this.alphaBlendValueRewind + this.rewindAniSpeed * Time.deltaTime;
            if ((double) this.alphaBlendValueRewind > 1)
                this.alphaBlendValueRewind = 1f;
            this.alphaGreyRewind.a = this.desiredAlphaValue * this.alphaBlendValueRewind;
            this.scaleRewind.x = this.scaleRewind.x + this.rewindAniSpeed * Time.deltaTime;
            this.scaleRewind.y = this.scaleRewind.y + this.rewindAniSpeed * Time.deltaTime;
            if ((double) this.scaleRewind.x > 1)
                this.scaleRewind.x = 1f;
            if ((double) this.scaleRewind.y > 1)
                this.scaleRewind.y = 1f;
        }
        if (this.animateCantAffordWildCard)
        {
            this.alphaBlendValueWildCard = this.alphaBlendValueWildCard + this.wildCardAniSpeed * Time.deltaTime;
            if ((double) this.alphaBlendValueWildCard > 1)
                this.alphaBlendValueWildCard = 1f;
            this.alphaGreyWildCard.a = this.desiredAlphaValue * this.alphaBlendValueWildCard;
            this.scaleWildCard.x = this.scaleWildCard.x + this.wildCardAniSpeed * Time.deltaTime;
            this.scaleWildCard.y = this.scaleWildCard.y + this.wildCardAniSpeed * Time.deltaTime;
            if ((double) this.scaleWildCard.x > 1)
                this.scaleWildCard.x = 1f;
            if ((double) this.scaleWildCard.y > 1)
                this.scaleWildCard.y = 1f;
        }
        // Shrink-out runs every frame while leaving: all seven buttons are set to transition out,
        // updated and shrunk. Clearing m_released matters because uiInput is no longer refreshed,
        // so the release block above would otherwise run again on the stale input every frame.
        if (this.transitionAway)
        {
            this.sideBlocks.SetTransistionOut();
            int finishedCount = 0;
            this.uiInput.m_released = false;
            int index = 0;
            while (index < 7)
            {
                this.buttons[index].SetTransitioningOut(true);
                this.buttons[index].Update(this.uiInput, false);
                this.buttons[index].PerformShrinkAnimation();
                if (this.buttons[index].m_transitionState == 0)
                    ++finishedCount;
                ++index;
            }
            // Once all seven buttons report transition state 0, the counts and the balance are
            // stored in their ProfileManager slots before EndScene destroys the component.
            if (finishedCount == 7)
            {
                ProfileManager.SetPowerupLevel(checked (4 - 1), this.numberRewind);
                ProfileManager.SetPowerupLevel(checked (3 - 1), this.numberExtraTime);
                ProfileManager.SetPowerupLevel(checked (1 - 1), this.numberDoubleMultiplier);
                ProfileManager.SetPowerupLevel(checked (2 - 1), this.numberWildCard);
                ProfileManager.SetCurrency(this.userCoins);
                // Object.Destroy takes effect only after the current frame's updates, so the
                // navigation below still runs.
                this.EndScene();
                if (this.clickedButton == PowerUpButtonIDs.BACK)
                {
                    this.parentScript.NavigateBackUI();
                }
                else
                {
                    // Any clickedButton other than BACK or PLAY_TEXT leaves navigation undone.
                    if (this.clickedButton != PowerUpButtonIDs.PLAY_TEXT)
                        return;
                    // Play moves the UI to the Idle stage and starts the tutorial scene coroutine
                    // on the task manager, not on this component that is being destroyed.
                    this.parentScript.NavigateToUIStage(UIStage.Idle);
                    this.taskMgrScript.StartCoroutine_Auto(this.taskMgrScript.StartTutorialScene());
                }
            }
        }
        else
        {
            // While idle, every button updates with the current input and runs its shake
            // animation.
            for (int index = 0; index < 7; ++index)
            {
                this.buttons[index].Update(this.uiInput, false);
                this.buttons[index].PerformShakeAnimation();
            }
        }
    }

    /// <summary>
    /// Order matters here. References come first, because LoadUIAssetPowerUp and SetupScreen read
    /// through taskMgrScript and parentScript, and the textures must load before SetupScreen sizes
    /// buttons from them.
    /// </summary>
    public virtual void Awake()
    {
        GameObject gameObject = (GameObject) null;
        gameObject = GameObject.Find("ApplicationController");
        // Uses Unity's object truth test. If no ApplicationController exists, taskMgrScript keeps
        // its previous value, and the calls through it in SetupScreen would then fail.
        if ((bool) (Object) gameObject)
            this.taskMgrScript = (TaskManagerScript) gameObject.GetComponent(typeof (TaskManagerScript));
        this.parentScript = (MenuControllerScript) this.GetComponent(typeof (MenuControllerScript));
        // In a demo build, the stored balance is set to 2000 before SetupScreen reads it.
        if (SysInfoLibPlugin.SI_AppIsDemo())
            ProfileManager.SetCurrency(2000);
        this.LoadUIAssetPowerUp();
        this.SetupScreen();
    }

    /// <summary>
    /// Resources.Load returns null for a path with no asset, leaving that field null, while
    /// SetupScreen and OnGUI read sizes from these textures.
    /// </summary>
    public virtual void LoadUIAssetPowerUp()
    {
        this.stickerPig = (Texture2D) Resources.Load("Textures/Sticker_PiggyWiggy", typeof (Texture2D));
        this.buttonBoost = (Texture2D) Resources.Load("Textures/Button_Boost", typeof (Texture2D));
        this.boostsTexturePage = (Texture2D) Resources.Load("Textures/Boosts", typeof (Texture2D));
        this.boostsWhiteBGBox = (Texture2D) Resources.Load("Textures/boost_Box", typeof (Texture2D));
        this.soldTexture = (Texture2D) Resources.Load("Textures/sold", typeof (Texture2D));
        this.stickerPlay = (Texture2D) Resources.Load("Textures/Sticker_Play", typeof (Texture2D));
        this.buttonPlay = (Texture2D) Resources.Load("Textures/Button_Play", typeof (Texture2D));
        this.coinTexture = (Texture2D) Resources.Load("Textures/coin", typeof (Texture2D));
    }

    /// <summary>
    /// Builds the screen's state from ProfileManager and lays out all seven buttons. The four boost
    /// buttons share one texture page and each shows a quarter of it.
    /// </summary>
    public virtual void SetupScreen()
    {
        // Every button gets the same scale and animation amount; the other float passed to each
        // constructor differs per button.
        Vector2 buttonScale = new Vector2(1f, 1f);
        float animationAmount = 12;
        this.sideBlocks = new UISideBlocks();
        this.buttons = new UIButtonObject[7];
        // Boost counts come from profile slots 0 to 3 in the order double multiplier, wild card,
        // extra time, rewind.
        this.userCoins = ProfileManager.GetCurrency();
        this.numberDoubleMultiplier = ProfileManager.GetPowerupLevel(checked (1 - 1));
        this.numberWildCard = ProfileManager.GetPowerupLevel(checked (2 - 1));
        this.numberExtraTime = ProfileManager.GetPowerupLevel(checked (3 - 1));
        this.numberRewind = ProfileManager.GetPowerupLevel(checked (4 - 1));
        this.position.x = (float) ((26 + this.taskMgrScript.GetUIPlatformOffsetX()) * (double) TaskManagerScript.uiScaleFactor.x);
        this.position.y = (float) (183 * (double) TaskManagerScript.uiScaleFactor.y);
        this.position.width = (float) (this.taskMgrScript.paperTop.width * (double) TaskManagerScript.uiScaleFactor.x);
        this.position.height = (float) (this.taskMgrScript.paperTop.height * (double) TaskManagerScript.uiScaleFactor.y);
        // The paper background is placed at design (26, 183), sized from the task manager's top
        // paper texture.
        this.paperBG = new UIPaperObject(this.position, 3, 0, this.taskMgrScript.paperTop, this.taskMgrScript.paperMiddle, this.taskMgrScript.paperBottom, true);
        this.position.x = (float) ((152 + this.taskMgrScript.GetUIPlatformOffsetX()) * (double) TaskManagerScript.uiScaleFactor.x);
        this.position.y = (float) (164 * (double) TaskManagerScript.uiScaleFactor.y);
        this.position.width = (float) (this.taskMgrScript.headerSticker.width * (double) TaskManagerScript.uiScaleFactor.x);
        this.position.height = (float) (this.taskMgrScript.headerSticker.height * (double) TaskManagerScript.uiScaleFactor.y);
        // The header sticker is tilted by -4.4 degrees and labelled "Buy boosts".
        this.headerSticker = new UIHeaderStickerObject(this.position, -4.4f, this.taskMgrScript.headerSticker, "Buy boosts");
        // The text object starts at the header rectangle; OnGUI moves it before every draw.
        this.descriptionText = new UITextObject(this.position, string.Empty, TextStyle.BLACK, false);
        // The wild card icon uses the quarter starting at (0.5, 0.5) of the page.
        this.sourceRect.x = 0.5f;
        this.sourceRect.y = 0.5f;
        this.sourceRect.width = 0.5f;
        this.sourceRect.height = 0.5f;
        this.position.x = (float) ((70 + this.taskMgrScript.GetUIPlatformOffsetX()) * (double) TaskManagerScript.uiScaleFactor.x);
        this.position.y = (float) (266 * (double) TaskManagerScript.uiScaleFactor.y);
        // The icon is half the page in each dimension, and the hit rect is four times as wide so a
        // tap across the row counts. Example: a 256-wide page at scale 1 gives a 128-wide icon and
        // a 512-wide hit area.
        this.position.width = (float) (0.5 * (double) this.boostsTexturePage.width * (double) TaskManagerScript.uiScaleFactor.x);
        this.position.height = (float) (0.5 * (double) this.boostsTexturePage.height * (double) TaskManagerScript.uiScaleFactor.y);
        Rect hitRect = this.position;
        hitRect.width = hitRect.width * 4f;
        this.buttons[4] = new UIButtonObject(this.position, hitRect, 0, string.Empty, TextStyle.WHITE, this.boostsTexturePage, animationAmount, 0.18f, buttonScale);
        // Rect is a struct, so the button keeps its own copy and later edits to sourceRect don't
        // reach it.
        this.buttons[4].m_textureObject.m_textureCoords = this.sourceRect;
        // The extra time icon uses the quarter at (0, 0.5) and sits at x 81 rather than 70.
        this.sourceRect.x = (float) 0.0;
        this.sourceRect.y = 0.5f;
        this.sourceRect.width = 0.5f;
        this.sourceRect.height = 0.5f;
        this.position.x = (float) ((81 + this.taskMgrScript.GetUIPlatformOffsetX()) * (double) TaskManagerScript.uiScaleFactor.x);
        this.position.y = (float) (405 * (double) TaskManagerScript.uiScaleFactor.y);
        this.position.width = (float) (0.5 * (double) this.boostsTexturePage.width * (double) TaskManagerScript.uiScaleFactor.x);
        this.position.height = (float) (0.5 * (double) this.boostsTexturePage.height * (double) TaskManagerScript.uiScaleFactor.y);
        hitRect = this.position;
        hitRect.width = hitRect.width * 4f;
        this.buttons[3] = new UIButtonObject(this.position, hitRect, 0, string.Empty, TextStyle.WHITE, this.boostsTexturePage, animationAmount, 0.319f, buttonScale);
        this.buttons[3].m_textureObject.m_textureCoords = this.sourceRect;
        // The double multiplier icon uses the quarter at (0, 0).
        this.sourceRect.x = (float) 0.0;
        this.sourceRect.y = (float) 0.0;
        this.sourceRect.width = 0.5f;
        this.sourceRect.height = 0.5f;
        this.position.x = (float) ((70 + this.taskMgrScript.GetUIPlatformOffsetX()) * (double) TaskManagerScript.uiScaleFactor.x);
        this.position.y = (float) (547 * (double) TaskManagerScript.uiScaleFactor.y);
        this.position.width = (float) (0.5 * (double) this.boostsTexturePage.width * (double) TaskManagerScript.uiScaleFactor.x);
        this.position.height = (float) (0.5 * (double) this.boostsTexturePage.height * (double) TaskManagerScript.uiScaleFactor.y);
        hitRect = this.position;
        hitRect.width = hitRect.width * 4f;
        this.buttons[2] = new UIButtonObject(this.position, hitRect, 0, string.Empty, TextStyle.WHITE, this.boostsTexturePage, animationAmount, 0.22f, buttonScale);
        this.buttons[2].m_textureObject.m_textureCoords = this.sourceRect;
        // The rewind icon uses the quarter at (0.5, 0).
        this.sourceRect.x = 0.5f;
        this.sourceRect.y = (float) 0.0;
        this.sourceRect.width = 0.5f;
        this.sourceRect.height = 0.5f;
        this.position.x = (float) ((70 + this.taskMgrScript.GetUIPlatformOffsetX()) * (double) TaskManagerScript.uiScaleFactor.x);
        this.position.y = (float) (685 * (double) TaskManagerScript.uiScaleFactor.y);
        this.position.width = (float) (0.5 * (double) this.boostsTexturePage.width * (double) TaskManagerScript.uiScaleFactor.x);
        this.position.height = (float) (0.5 * (double) this.boostsTexturePage.height * (double) TaskManagerScript.uiScaleFactor.y);
        hitRect = this.position;
        hitRect.width = hitRect.width * 4f;
        this.buttons[1] = new UIButtonObject(this.position, hitRect, 0, string.Empty, TextStyle.WHITE, this.boostsTexturePage, animationAmount, 0.385f, buttonScale);
        this.buttons[1].m_textureObject.m_textureCoords = this.sourceRect;
        this.position.x = (float) ((4 + this.taskMgrScript.GetUIPlatformOffsetX()) * (double) TaskManagerScript.uiScaleFactor.x);
        this.position.y = (float) (865 * (double) TaskManagerScript.uiScaleFactor.y);
        this.position.width = (float) (this.taskMgrScript.buttonBack.width * (double) TaskManagerScript.uiScaleFactor.x);
        this.position.height = (float) (this.taskMgrScript.buttonBack.height * (double) TaskManagerScript.uiScaleFactor.y);
        // The back button's hit rect equals its drawn rect.
        this.buttons[0] = new UIButtonObject(this.position, this.position, 0, string.Empty, TextStyle.WHITE, this.taskMgrScript.buttonBack, animationAmount, 0.423f, buttonScale);
        this.position.x = (float) ((494 + this.taskMgrScript.GetUIPlatformOffsetX()) * (double) TaskManagerScript.uiScaleFactor.x);
        this.position.y = (float) (834 * (double) TaskManagerScript.uiScaleFactor.y);
        this.position.width = (float) (this.stickerPlay.width * (double) TaskManagerScript.uiScaleFactor.x);
        this.position.height = (float) (this.stickerPlay.height * (double) TaskManagerScript.uiScaleFactor.y);
        // The play sticker and play button are each moved right by twice GetUIPositionOffsetX
        // after construction, keeping their y.
        this.buttons[6] = new UIButtonObject(this.position, this.position, 0, string.Empty, TextStyle.WHITE, this.stickerPlay, animationAmount, 0.479f, buttonScale);
        this.buttons[6].MoveTo(new Vector2((float) ((double) this.position.x + (double) this.taskMgrScript.GetUIPositionOffsetX() * 2), this.buttons[6].m_position.y));
        this.position.x = (float) ((432 + this.taskMgrScript.GetUIPlatformOffsetX()) * (double) TaskManagerScript.uiScaleFactor.x);
        this.position.y = (float) (834 * (double) TaskManagerScript.uiScaleFactor.y);
        this.position.width = (float) (this.buttonPlay.width * (double) TaskManagerScript.uiScaleFactor.x);
        this.position.height = (float) (this.buttonPlay.height * (double) TaskManagerScript.uiScaleFactor.y);
        this.buttons[5] = new UIButtonObject(this.position, this.position, 0, string.Empty, TextStyle.WHITE, this.buttonPlay, animationAmount, 0.479f, buttonScale);
        this.buttons[5].MoveTo(new Vector2((float) ((double) this.position.x + (double) this.taskMgrScript.GetUIPositionOffsetX() * 2), this.buttons[5].m_position.y));
        // Initial snapshot, so the side blocks have input on the first Update before the refresh.
        this.uiInput = this.parentScript.GetUIInputData();
        // The grey alpha set here is recomputed in Update from desiredAlphaValue whenever a
        // can't-afford animation runs.
        this.alphaGreen = new Color(0.0156f, 0.2314f, 0.0156f, 0.211764f);
        this.alphaGreyRewind = new Color(0.7176f, 0.7216f, 0.7255f, this.desiredAlphaValue);
        this.alphaGreyExtraTime = new Color(0.7176f, 0.7216f, 0.7255f, this.desiredAlphaValue);
        this.alphaGreyDoubleMultiplier = new Color(0.7176f, 0.7216f, 0.7255f, this.desiredAlphaValue);
        this.alphaGreyWildCard = new Color(0.7176f, 0.7216f, 0.7255f, this.desiredAlphaValue);
        // The flags are cleared before CheckWhichBoostCanAfford, so every boost that is
        // unaffordable and unowned starts its fade on entry.
        this.transitionAway = false;
        this.animateCantAffordWildCard = false;
        this.animateCantAffordExtraTime = false;
        this.animateCantAffordDoubleMultiplier = false;
        this.animateCantAffordRewind = false;
        this.wildCardAniSpeed = 4f;
        this.extraTimeAniSpeed = 4f;
        this.doubleMultiplierAniSpeed = 4f;
        this.rewindAniSpeed = 4f;
        // Scales start at 1 so owned boosts show a full-size stamp; the check that follows shrinks
        // unaffordable, unowned ones to 0.01.
        this.scaleWildCard = new Vector2(1f, 1f);
        this.scaleExtraTime = new Vector2(1f, 1f);
        this.scaleDoubleMultiplier = new Vector2(1f, 1f);
        this.scaleRewind = new Vector2(1f, 1f);
        this.CheckWhichBoostCanAfford();
        this.desiredAlphaValue = 0.222721f;
    }

    /// <summary>
    /// Assets that are still referenced are not unloaded, so the texture fields are cleared before
    /// Resources.UnloadUnusedAssets, and the component destroys itself.
    /// </summary>
    public virtual void EndScene()
    {
        this.stickerPig = null;
        this.buttonBoost = null;
        this.boostsTexturePage = null;
        this.boostsWhiteBGBox = null;
        this.soldTexture = null;
        this.stickerPlay = null;
        this.coinTexture = null;
        Object.Destroy(this);
        Resources.UnloadUnusedAssets();
    }
}
