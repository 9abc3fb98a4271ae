/*
 * Burns the scene object named "Barricade" for a fixed time. On start it spawns a flaming effect,
 * through the active chapter's loader, at every transform in the barricade's hierarchy, root
 * included. It then counts elapsed time and destroys both the barricade and itself once Lifetime
 * has passed.
 */
using UnityEngine;

public class chapter1Region1BarricadeBurnController : MonoBehaviour {
	public float Lifetime = 8.0f;

	private float m_effect_time = 0.0f;
	private GameObject barricade;
	private chapterBaseLoader loader;
	
	void Start () 
	{
		barricade = GameObject.Find("Barricade").gameObject;
		
		//Get chapter loader
		GameObject chapterGo = Onslaught.Instance.ActiveChapter.gameObject;
		
        if (chapterGo != null)
		{
            loader = chapterGo.GetComponent<chapterBaseLoader>();
		}
		
		//Create effect
		Transform [] emitterlist = barricade.GetComponentsInChildren<Transform>();
		foreach (Transform t in emitterlist )
			SpawnEffect(t.position);
	}
	
	void Update () 
	{
		m_effect_time += Time.deltaTime;
		if( m_effect_time > Lifetime ) 
		{
			Destroy(barricade);
			Destroy(gameObject);
		}
	}
	
	public GameObject SpawnEffect(Vector3 effect_position) 
	{
		GameObject bar_effect = loader.SpawnEnemy("FlamingEnemySmall", effect_position, false);
		
		FlamingEnemyEffectController fec = bar_effect.GetComponent<FlamingEnemyEffectController>();
		// Each spawned emitter gets the same lifetime as the burn itself.
		fec.EmitterLifetime = Lifetime;
		
		return bar_effect;
	}
}
