/*
 * Draws a player HUD with a health bar and an experience bar as GUITextures, whose widths are
 * fractions of their textures, and a level string as a GUIText placed by its length. The bar
 * texture setters create child objects under the control. OnMeasure lays out the rectangles from
 * the control rect and the DPI scale. SetValues stores the values and moves the level text.
 * OnUpdate applies widths, text and font size on every update while the control is visible.
 */
using UnityEngine;

public class PlayerStatsCtrl : UIControl {
  private const float mLevelFontSize = 16f;
  /// <summary>
  /// X offsets for the level text by digit count, in unscaled pixels that are multiplied by the DPI
  /// scale; shorter strings sit further right, e.g. at scale 1 a one-digit level starts at 407 and
  /// a three-digit one at 398.
  /// </summary>
  private const float mLevel1DigitX = 407f;
  private const float mLevel2DigitX = 402f;
  private const float mLevel3DigitX = 398f;
  private const float mLevelDigitY = 31f;
  private const float mLevel3DigitY = 29f;
  private const float mLevelWH = 18f;
  // special size when the level is MAX
  private const float mLevelMAXFontSize = 12f;
  // Member Fields
  private float mHealth;
  private float mExperience;
  private string mLevel;
  private Rect mLevelRect;
  private Rect mHealthProgressRect;
  private Rect mExperienceRect;
  private GUITexture mHealthBarGuiTexture;
  private GUITexture mExperienceBarGuiTexture;
  private GUIText mLevelGuiText;
  // Member Properties
  public Texture2D HealthBarTexture {
    set {
      // The child is found by a name built from the control's name, so a second assignment reuses
      // the object created by the first instead of making another one.
      string healthBarName = ControlGo.name + "PlayerHealthBarTexture";
      GameObject healthBarGo = GameObject.Find(healthBarName);
      if (healthBarGo == null) {
        healthBarGo = new GameObject(healthBarName);
        healthBarGo.transform.parent = ControlGo.transform;
        healthBarGo.transform.localPosition = new Vector3(0f, 0f, -1f);
        healthBarGo.transform.localScale = Vector3.zero;
      }
      // The component is cached after its first creation, so later assignments only swap the
      // texture; while the field is set, the object found by name is not used.
      if (mHealthBarGuiTexture == null) {
        mHealthBarGuiTexture = healthBarGo.AddComponent<GUITexture>();
      }
      mHealthBarGuiTexture.texture = value;
    }
  }
  
  public Texture2D ExperienceBarTexture {
    set {
      string experienceBarName = ControlGo.name + "PlayerExperienceBarTexture";
      GameObject experienceBarGo = GameObject.Find(experienceBarName);
      if (experienceBarGo == null) {
        experienceBarGo = new GameObject(experienceBarName);
        experienceBarGo.transform.parent = ControlGo.transform;
        experienceBarGo.transform.localPosition = new Vector3(0f, 0f, -1f);
        experienceBarGo.transform.localScale = Vector3.zero;
      }
      if (mExperienceBarGuiTexture == null) {
        mExperienceBarGuiTexture = experienceBarGo.AddComponent<GUITexture>();
      }
      mExperienceBarGuiTexture.texture = value;
    }
  }
  
  // Constructors
  public PlayerStatsCtrl(string name, Transform parent) : base(name, parent) {
    mLevelGuiText = ControlGo.AddComponent<GUIText>();
  }
  
  // UIControl Overrides
  protected override void OnShow() {
    base.OnShow();
    
    if (mHealthBarGuiTexture != null) {
      mHealthBarGuiTexture.enabled = true;
    }
    if (mExperienceBarGuiTexture != null) {
      mExperienceBarGuiTexture.enabled = true;
    }
    if (mLevelGuiText != null) {
      mLevelGuiText.enabled = true;
    }
  }
  
  protected override void OnHide() {
    base.OnHide();
    
    if (mHealthBarGuiTexture != null) {
      mHealthBarGuiTexture.enabled = false;
    }
    if (mExperienceBarGuiTexture != null) {
      mExperienceBarGuiTexture.enabled = false;
    }
    if (mLevelGuiText != null) {
      mLevelGuiText.enabled = false;
    }
  }
  
  /// <summary>
  /// Both bar textures must be assigned before this runs, because their heights are read here. It
  /// also resets the level position to the one-digit place, so SetValues has to be called after a
  /// measure to apply the placement for the current level's length.
  /// </summary>
  protected override void OnMeasure() {
    base.OnMeasure();
    Vector2 scaleDpi = LayoutManager.ScaleFactorBasedOnDPI;
    mLevelGuiText.fontSize = (int)(mLevelFontSize * scaleDpi.y);
    mLevelRect = new Rect(
      rect.xMin + mLevel1DigitX * scaleDpi.x,
      rect.yMin + mLevelDigitY * scaleDpi.y,
      mLevelWH * scaleDpi.x,
      mLevelWH * scaleDpi.y);
    Texture texture = mHealthBarGuiTexture.texture;
    // Width starts at zero; OnUpdate recomputes it from the current health or experience fraction.
    mHealthProgressRect = new Rect(
      83f * scaleDpi.x + rect.x,
      37f * scaleDpi.y + rect.y,
      0f,
      texture.height * scaleDpi.y
    );
    texture = mExperienceBarGuiTexture.texture;
    mExperienceRect = new Rect(
      83f * scaleDpi.x + rect.x,
      17f * scaleDpi.y + rect.y,
      0f,
      texture.height * scaleDpi.y
    );
  }
  
  // Member Methods
  public void SetValues(float health, float experience, string level) {
    mHealth = health;
    mExperience = experience;
    mLevel = level;
    Vector2 scaleDpi = LayoutManager.ScaleFactorBasedOnDPI;
    // Placement is chosen by string length, e.g. "MAX" or "100" (length 3) goes to (398, 29), "12"
    // to (402, 31) and "7" to (407, 31), each scaled by DPI.
    if (mLevel.Length > 2) {
      mLevelRect.x = rect.xMin + mLevel3DigitX * scaleDpi.x;
      mLevelRect.y = rect.yMin + mLevel3DigitY * scaleDpi.y;
    } else if (mLevel.Length > 1) {
      mLevelRect.x = rect.xMin + mLevel2DigitX * scaleDpi.x;
      mLevelRect.y = rect.yMin + mLevelDigitY * scaleDpi.y;
    } else {
      mLevelRect.x = rect.xMin + mLevel1DigitX * scaleDpi.x;
      mLevelRect.y = rect.yMin + mLevelDigitY * scaleDpi.y;
    }
  }
  
  // UIControl Overrides
  protected override void OnUpdate(Rect drawRect, float drawAlpha) {
    if (!isVisible) {
      return;
    }
    Vector2 scaleDpi = LayoutManager.ScaleFactorBasedOnDPI;
    // set HUD position and size
    mNormalGuiTexture.pixelInset = rect;
    Texture texture = mHealthBarGuiTexture.texture;
    // Worked example: with a 200-pixel-wide texture, scale x 1.5 and health 0.5, Clamp(100, 0,
    // 200) gives 100, so the width is 150. A health of 1.3 clamps to 200, giving 300, and negative
    // values give 0.
    mHealthProgressRect.width = Mathf.Clamp(
        texture.width * mHealth,
        0f,
        texture.width) * scaleDpi.x;
    mHealthBarGuiTexture.pixelInset = mHealthProgressRect;
    texture = mExperienceBarGuiTexture.texture;
    mExperienceRect.width = Mathf.Clamp(
        texture.width * mExperience,
        0f,
        texture.width) * scaleDpi.x;
    mExperienceBarGuiTexture.pixelInset = mExperienceRect;
    // set Level position
    mLevelGuiText.text = mLevel;
    // "MAX" takes the smaller 12-point size, scaled by DPI; every other string returns to 16.
    if (mLevel == "MAX") {
      mLevelGuiText.fontSize = (int)(mLevelMAXFontSize * scaleDpi.y);
    } else {
      mLevelGuiText.fontSize = (int)(mLevelFontSize * scaleDpi.y);
    }
    mLevelGuiText.pixelOffset = new Vector2(mLevelRect.x, mLevelRect.y);
  }
}
