/*
 * Shows a credits list scrolling upward inside a fixed box, built from a text resource where each
 * line has the form "content|id". Id 3 makes an image loaded by resource name, and any other id
 * makes a centred text label whose style is chosen by the id. OnEnable loads the items and the
 * title texture and restarts the scroll clock. OnGUI stacks the items by the heights their Draw
 * calls return, and once the whole list has passed above the box it returns to the main menu after
 * a one-second delay. OnDisable unloads everything, so each enable rebuilds the list from scratch.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;
public class OnslaughtCreditsGUI : OnslaughtBaseGUI {
    /// <summary>
    /// One credits entry; Draw renders it at a vertical offset inside the group and returns the
    /// height it used, so the caller can place the next entry directly below it.
    /// </summary>
    protected abstract class Item {
        public string text;
        public abstract float Draw(Rect rect, float offset);
        public abstract void Unload();
    }
    protected class TextItem : Item {
        public GUIStyle style;
        public TextItem(string str, GUIStyle sty) {
            text = str;
            style = sty;
        }
        /// <summary>
        /// Centres horizontally using the style's measured width, e.g. box width 600 and text width
        /// 200 gives x = 200; only the measured height is returned, so text entries get no extra
        /// spacing between them.
        /// </summary>
        public override float Draw(Rect boxRect, float offset) {
            GUIContent content = null;
            content = new GUIContent(text);
            Vector2 size = style.CalcSize(content);
            float height = size.y;
            float x = (boxRect.width - size.x) / 2.0f;
            GUI.Label(new Rect(x, offset, boxRect.width, boxRect.height), content, style);
            return height;
        }
        public override void Unload() {
            style = null;
        }
    }
    protected class ImageItem : Item {
        public Texture2D texture;
        public ImageItem(string str) {
            text = str;
            texture = Onslaught.Instance.ResourceManager.GetResource<Texture2D>(text) as Texture2D;
        }
        private static int kPadding = 8;
        public override float Draw(Rect boxRect, float offset) {
            Vector2 size = new Vector2(texture.width, texture.height);
            // Padding applies above and below: a 100-pixel-tall image uses 8 + 100 + 8 = 116
            // pixels and is drawn 8 pixels below the given offset.
            float height = kPadding * 2 + size.y;
            float x = (boxRect.width - size.x) / 2.0f;
            GUI.DrawTexture(new Rect(x, kPadding + offset, texture.width, texture.height), texture);
            return height;
        }
        public override void Unload() {
            Resources.UnloadAsset(texture);
            texture = null;
        }
    }
    public GUIStyle m_NameStyle;
	public GUIStyle m_TitleStyle;
	public GUIStyle m_FooterStyle;
    /// <summary>
    /// Number of Update frames counted after the concept art control becomes selected before the
    /// concept art screen actually opens.
    /// </summary>
    private const int mFramesToTick = 10;
    private enum eControlIds {
        kStart=0,
        kConcept,
        kBack,
        kEnd
    }
    /// <summary>
    /// Vertical shift added to every item; reset to 0 and only ever decreased, so the list moves
    /// up.
    /// </summary>
    private float scrollPosition;
    // this delay before scrolling starts
	private float scrollDelay = 1.5f;

	// this is how fast it scrolls
	private int scrollSpeed = 25;
    private Rect creditsBox = new Rect(740, 120, 600, 500);
    private Texture2D m_creditsTexture;

    private Rect creditsTitleBox = new Rect(740, 120, 600, 500);
    private float mStartTime;
    private int mFramesTicked = 0;

    private GUIStyle mConceptArtStyle;
    private Vector2 mConceptPosition = new Vector2(8, 500);

    private List<Item> namesList = new List<Item>();	
    
    protected override void Awake() {
        base.Awake();
        mBackgroundTextureName = "CreditsScreen";
        if (Onslaught.Instance.IsGameComplete()) {
            mBackgroundMusicName = "Mus_SnapDragonDemo_2";
        } else {
            mBackgroundMusicName = "Amira_MainTheme";
        }
        mClearBackground = true;
    }
    
    /// <summary>
    /// Repeats the music choice from Awake before base.OnEnable, so it reflects whether the game is
    /// complete at each enable rather than only at creation.
    /// </summary>
    protected override void OnEnable() {
        if (Onslaught.Instance.IsGameComplete()) {
            mBackgroundMusicName = "Mus_SnapDragonDemo_2";
        } else {
            mBackgroundMusicName = "Amira_MainTheme";
        }
        base.OnEnable();
        LoadCredits();
        m_creditsTexture = Onslaught.Instance.ResourceManager.GetResource<Texture2D>("m_credits") as Texture2D;
        // Centres the title texture over creditsBox with a 30-pixel gap: box centre x = 740 + 300
        // = 1040, so a 200x50 texture gets rect (940, 40, 200, 50).
        creditsTitleBox = new Rect(creditsBox.center.x - (m_creditsTexture.width / 2), creditsBox.yMin - (m_creditsTexture.height) - 30, m_creditsTexture.width, m_creditsTexture.height);       
        mSelectedControlIndex = (int)eControlIds.kBack;
        // Setting timeScale to 1 keeps Time.time advancing, so the scroll delay measured from
        // mStartTime can elapse.
        ResetScroll();
    }

    protected override void Start() {
        base.Start();
    	mSelectedControlIndex = (int)eControlIds.kBack;
        mConceptArtStyle = mFrontEndSkin.GetStyle("Concept Art");
        // Only kConcept gets a real rect, sized to its style's background texture at
        // mConceptPosition; kStart and kBack stay empty.
        mControlRects = new Rect[(int)eControlIds.kEnd];
        mControlRects[(int)eControlIds.kStart] = new Rect();
        mControlRects[(int)eControlIds.kConcept] = new Rect(mConceptPosition.x, mConceptPosition.y, mConceptArtStyle.normal.background.width, mConceptArtStyle.normal.background.height);
	mControlRects[(int)eControlIds.kBack] = new Rect();
        em.InitPersistentData();
    }
    
    protected override void OnDisable() {
        base.OnDisable();
        Resources.UnloadAsset(m_creditsTexture);
        m_creditsTexture = null;
        // Clearing the list here pairs with LoadCredits in OnEnable, so re-enabling the screen
        // does not append a second copy of every item.
        UnloadCredits();
    }
    
    private void UnloadCredits() {
        foreach (Item item in namesList) {
            item.Unload();
        }
        namesList.Clear();
    }
    
    private void LoadCredits() {
        TextAsset asset = Onslaught.Instance.ResourceManager.GetResource<TextAsset>("credits");
        if (asset == null) {
            Debug.LogError("Credits were not found!");
            return;
        }
        StringReader sr = new StringReader(asset.text);
        
        if (sr != null) {
            string line = sr.ReadLine ();
            // Each line becomes at most one item; lines without exactly one '|' give null from
            // Parse and are skipped.
            while (line != null) {
                Item item = Parse(line);
                if (item != null) {
                    namesList.Add(item);
                }
                line = sr.ReadLine();
            }
        }
        Resources.UnloadAsset(asset);
    }
    
    private void ResetScroll() {
        scrollPosition = 0;
        Time.timeScale = 1.0f;
        mStartTime = Time.time;
    }
    
    protected override void Update() {
        base.Update();
        // The select button only marks kConcept as selected; this counter then waits ten Update
        // frames before opening the concept art screen and resetting the selection to kBack.
        if (Onslaught.Instance.IsGameComplete() && mSelectedControlIndex == (int)eControlIds.kConcept) {
            mFramesTicked++;
            if (mFramesTicked >= mFramesToTick) {
                mFramesTicked = 0;
                mSelectedControlIndex = (int)eControlIds.kBack;
                OnControlPressed((int)eControlIds.kConcept);
            }
        }
         if (IsButtonPressed(eButtons.kBack)) {
            OnControlPressed((int)eControlIds.kBack);
        }
        if (Onslaught.Instance.IsGameComplete() && IsButtonPressed(eButtons.kSelect)) {
            mSelectedControlIndex = (int)eControlIds.kConcept;
        }
    }
    
    protected override void OnControlPressed(int ctrlId) {
        // Cancels every pending GoBackWithDelay, so a return scheduled by the end of the scroll
        // does not fire again after this press.
        StopCoroutine("GoBackWithDelay");
        switch ((eControlIds)ctrlId) {
            case eControlIds.kBack :
                this.enabled = false;
                em.ActivateMainMenu();
                break;
            case eControlIds.kConcept:
                if (Onslaught.Instance.IsGameComplete()) {
                    // Disabling runs OnDisable, which unloads the credits; OnGuiEndListener
                    // re-enables the screen when concept art ends, so OnEnable reloads the list
                    // and the scroll restarts from the top.
                    enabled = false;
                    PlayPickedSound();
                    em.ActivateConceptArtGUI(OnGuiEndListener);
                    mSelectedControlIndex = (int)eControlIds.kBack;
                }
                break;
            default :
                break;
        }
    }
    private IEnumerator GoBackWithDelay() {
        yield return new WaitForSeconds(1);
        OnControlPressed((int)eControlIds.kBack);
    }
	protected override void OnGUI() {
        base.OnGUI();
        float offset = 0;
		// The scroll only advances on Repaint, because OnGUI runs for several event types each
		// frame; at speed 25 and 60 frames per second each repaint moves about 0.42 pixels,
		// starting 1.5 seconds after ResetScroll.
		if (Event.current.type == EventType.Repaint && Time.time - mStartTime > scrollDelay) {
            scrollPosition -= scrollSpeed * Time.deltaTime;
        }
        // begin a scrolling area
        if (namesList.Count > 0) {
            // Inside the group, item coordinates are relative to creditsBox and anything drawn
            // outside it is clipped.
            GUI.BeginGroup(creditsBox);                   
            foreach (Item item in namesList) {
                // With heights 30 and 116 and scrollPosition -50, the first item draws at -50 and
                // the second at -20; afterwards offset holds the total height 146.
                offset += item.Draw(creditsBox, offset + scrollPosition);
            }            
            GUI.EndGroup ();
            // True once the bottom of the last item is above the box top. It stays true on later
            // OnGUI calls, so several coroutines may start, but the first one to finish calls
            // OnControlPressed, which stops the rest.
            if (offset + scrollPosition < 0) {
                StartCoroutine("GoBackWithDelay");    
            }
        }        
        GUI.DrawTexture(creditsTitleBox, m_creditsTexture);
        if (Onslaught.Instance.IsGameComplete()) {
            GUI.SetNextControlName(((int)eControlIds.kConcept).ToString());
            GUI.Button(mControlRects[(int)eControlIds.kConcept], string.Empty, mConceptArtStyle);
        }
    }
    
    /// <summary>
    /// Expects exactly one '|': "X|0", "X|1" and "X|2" give text with the name, title and footer
    /// styles, and "X|3" gives an image loaded by resource name X; int.Parse throws on a
    /// non-numeric id.
    /// </summary>
    private Item Parse(string line) {
        Item item = null;
        string[] splits = line.Split('|');
        if (splits.Length == 2) {
            int id = int.Parse(splits[1]);
            if (id == 3) {
                item = new ImageItem(splits[0]);  
            } else {
                item = new TextItem(splits[0], getStyle(id));
            }
        }       
        return item;
    }
    
    /// <summary>
    /// Ids other than 0 to 2 return null.
    /// </summary>
    private GUIStyle getStyle(int id) {
        GUIStyle style = null;
        switch (id) {
            case 2:
                style = m_FooterStyle;
                break;
            case 1:
                style = m_TitleStyle;
                break;
            case 0:
                style = m_NameStyle;
                break;
            default:
                style = null;
                break;
        }
        return style;
    }
    
    private void OnGuiEndListener() {
        enabled = true;
    }
}
