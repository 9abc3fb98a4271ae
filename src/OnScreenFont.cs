/*
 * Shows a floating text label that drifts upward, faces the main camera each frame, and fades from
 * a start colour to an end colour over mOnTime seconds before deactivating itself. Awake hides it,
 * and SetText fills in the text and calls Start to show it again. SetColor only stores the colours
 * and outline, which take effect at the next SetText.
 */
using UnityEngine;

public class OnScreenFont : MonoBehaviour, IMustReset {

	//////////////////////////////
	public float mOnTime = 1.3f;
	public bool mDriftUp = true;
	public float mDriftUpSpeed = 2.5f;
	//////////////////////////////
	
	public Color mStartColor = Color.white;
	public Color mEndColor = new Color( 1f, 1f, 1f, 0f );
	
	private float mStartTime = 0f;	
	private Material mMaterial;	
	private TextMesh mTextMesh;
	private float mOutline;
		
	private void Awake(){
		mStartTime = Time.time;
		mTextMesh = GetComponent<TextMesh>();
		if(mTextMesh != null){
			mTextMesh.characterSize = 0.125f;
		}
		
		MeshRenderer mr = GetComponent<MeshRenderer>();
		if(mr != null){
			mMaterial = mr.material;
		}		
		Stop();
	}
	
	private void OnEnable(){
		mStartTime = Time.time;
	}
	
	private void Update(){
		float time = Time.time;
		if(mDriftUp){
			transform.position += Vector3.up * mDriftUpSpeed * Time.deltaTime;
		}
		
        // The label looks along the camera's forward axis with the camera's up vector, so the text
        // stays parallel to the view plane instead of turning toward the camera position.
        transform.LookAt( transform.position + Camera.main.transform.rotation * Vector3.forward, Camera.main.transform.rotation * Vector3.up );
		
		if(time - mStartTime > mOnTime){
			Stop();
		}
		
			// t runs from 0 to 1 across mOnTime. With mOnTime 1.3 and 0.65 seconds elapsed, t is
			// 0.5, halfway between the two colours.
			float t = Mathf.Clamp01( ( time - mStartTime ) / mOnTime );			
			Color curColor = Color.Lerp( mStartColor, mEndColor, t );
			if(mMaterial != null){
				mMaterial.color = curColor;
			}
	}

	// Use this for initialization
	void Start () {
		enabled = true;
        gameObject.SetActive(true);
		if(mMaterial != null){
			mMaterial.SetFloat( "_Outline", mOutline );
		}
	}
	
	private void Stop(){
		enabled = false;
        gameObject.SetActive(false);
	}
	
	public void Reset(){
		Stop();
	}
	
	public void SetText( int value ){		
		if( mTextMesh != null ){
			string fullText = null;
			// Positive numbers get a leading plus, so 5 shows as +5, while 0 and -3 show
			// unchanged.
			if(value > 0){
				fullText = "+" + value.ToString();
			}else{
				fullText = value.ToString();
			}
			mTextMesh.text = fullText;
			
			Start();
		}
	}
	
	public void SetText( string text ){
		if(mTextMesh != null){
			mTextMesh.text = text;
			Start();
		}
	}
	
	public void SetColor( Color color, float outline ){
		if(mTextMesh != null){
			mStartColor = color;
			mEndColor = color;
			// The end colour is the same colour fully transparent, so the label fades out without
			// changing hue.
			mEndColor.a = 0.0f;
			mOutline = outline;
		}
	}
	
	public void SetSize( float size ){
		if(mTextMesh != null){
			mTextMesh.characterSize = size;
		}
	}
}
