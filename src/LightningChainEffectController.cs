/*
 * Chain lightning attack. At awake it builds a fixed tree of pooled ball effects, mChainLevels
 * deep, where each non-leaf node has mEnemiesHitByChain children; the defaults give 1 + 2 + 4 = 7
 * nodes. On activation it gathers enemy colliders within the radius and assigns the nearest
 * unclaimed enemies to nodes, level by level. It then launches each targeted node's ball after its
 * parent's start delay plus the parent's travel time. Finally it clears all targets so the next
 * cast starts fresh.
 */
using UnityEngine;
using System.Collections.Generic;

public class LightningChainEffectController : effectInstanceManager
{
    /// <summary>
    /// Tree node holding its parent, its children, the target picked for the current cast and its
    /// own pooled ball effect.
    /// </summary>
    public class Chain
    {
        public Chain mParent;
        public Chain[] mChildren;
        public Transform mTarget;
        public LightningBallEffectController mEffect;
    }
    
    // Available chapter
    public const int kAvailableChapter = 2;
    
    // Effects
    public GameObject[] mLightningBallPerlLevelPrefabs;
    /// <summary>
    /// Has only the Enemy layer's bit set, so OverlapSphere ignores every other layer.
    /// </summary>
    private int mLayerMask;
    
    // Target levels
    public int mEnemiesHitByChain = 2;
    /// <summary>
    /// Tree depth, and also the required length of the prefab array: one prefab per level.
    /// </summary>
    public int mChainLevels = 3;
    public float mChainLevelRadiusMax = 20.0f;
    /// <summary>
    /// Damage at the root. Each level halves it, so the defaults give 300, 150 and 75 for levels 0,
    /// 1 and 2.
    /// </summary>
    public float mDamageAmount = 300.0f;
    
    // Private members
    private Chain mChainTree = new Chain();
    private amiraController mAmiraController = null;
    private List<Collider> mRetrievedColliders = new List<Collider>(20);
    
    protected override void OnAwake()
    {
        base.OnAwake();
        
        if (mLightningBallPerlLevelPrefabs == null)
        {
            Debug.LogError("Lightning Ball Effect Prefabs not set!");
            return;
        }
        
        // Each level instantiates the prefab at its own level index, so the array needs exactly
        // one entry per level.
        if (mLightningBallPerlLevelPrefabs.Length != mChainLevels)
        {
            Debug.LogError("Lightning Ball Effect Prefabs must be " + mChainLevels + " as the number of chain levels!");
            return;
        }
        
        mAmiraController = Onslaught.Instance.ActiveChapter.Player.GetComponent<amiraController>();
        mLayerMask = 1 << LayerMask.NameToLayer("Enemy");
        // Every node's effect is created here once and reused on every cast; OnDestroy removes
        // them.
        CreateChainTree(mChainLevels, mEnemiesHitByChain, 0, mChainTree);        
    }
    
    protected override void OnDestroy()
    {
        base.OnDestroy();
        
        DestroyChainTree(mChainLevels, 0, mChainTree); 
    }
    
    /// <summary>
    /// Triggers the cast of the attack.
    /// </summary>
    protected override void OnActivate() 
    { 
        base.OnActivate();
        
        TriggerAttack();
    }
    
    private void TriggerAttack()
    {
        Vector3 position = transform.position;
        // A fresh query on each cast; the results are copied into the reusable list so picked
        // colliders can be removed from it.
        Collider[] colliders = Physics.OverlapSphere(position,
                                                     mChainLevelRadiusMax, mLayerMask);
            
        for (int i = 0; i < colliders.Length; ++i)
        {
            // Exclude controller colliders
            if (colliders[i] is CharacterController)
            {
                continue;
            }
            
            mRetrievedColliders.Add(colliders[i]);       
        }
        
        // Order matters. Targets are assigned first and then launched. Clearing afterwards is safe
        // because each effect already holds its own origin and target transforms.
        AddCollidersToChainTree(mRetrievedColliders, position, mChainLevels, 0, mChainTree);
        ProcessChainTree(mChainLevels, 0, mChainTree);
        ClearChainTree(mChainLevels, 0, mChainTree);
        mRetrievedColliders.Clear();
    }
    
    /// <summary>
    /// Linear scan by squared distance. Removing the winner means each enemy is assigned to at most
    /// one node per cast. Only colliders with a squared distance below 99999 (about 316 units) can
    /// be picked.
    /// </summary>
    private Collider GetClosestColliderAndRemoveFromList(Vector3 origin, List<Collider> colliders)
    {
        if (colliders == null || colliders.Count == 0)
        {
            return (null);
        }
        
        float closestDistance = 99999.0f;
        int index = -1;
        
        for (int i = 0; i < colliders.Count; ++i)
        {
            float distance = (colliders[i].transform.position - origin).sqrMagnitude;
            
            if (distance < closestDistance)
            {
                index = i;
                closestDistance = distance;
            }
        }
        
        if (index != -1)
        {
            Collider collider = colliders[index];
            colliders.Remove(collider);
            
            return (collider);
        }
        
        return (null); 
    }
    
    /// <summary>
    /// Recursion stops at depth numChainLevels. Nodes on the last level get no mChildren array, and
    /// the other tree walks rely on that null to stop.
    /// </summary>
    private void CreateChainTree(int numChainLevels, int numEnemiesHitByChain, int currentChainLevel, Chain chain)
    {
        if (currentChainLevel == numChainLevels)
        {
            return;
        }
        
        // Create lightning ball effect instance and deactivate it 
        GameObject go = Instantiate(mLightningBallPerlLevelPrefabs[currentChainLevel], Vector3.zero, Quaternion.identity) as GameObject;
        go.transform.parent = Onslaught.Instance.ActiveChapter.transform; 
        chain.mEffect = go.GetComponent<LightningBallEffectController>();
        
        if (chain.mEffect == null)
        {
            Debug.LogError("Prefab " + mLightningBallPerlLevelPrefabs[currentChainLevel].name + " " +
                                "Could not find the LightningBallEffectController component!");   
            return;
        }
        // Created inactive; ProcessChainTree enables and launches it only when the node gets a
        // target.
        chain.mEffect.Deactivate(true);
            
        // Check if bottom level was reached
        if (currentChainLevel < (numChainLevels - 1))
        {
            // Create children if more levels are pending
            chain.mChildren = new Chain[numEnemiesHitByChain];
            
            for (int i = 0; i < chain.mChildren.Length; ++i)
            {
                chain.mChildren[i] = new Chain();
                chain.mChildren[i].mParent = chain;
                CreateChainTree(numChainLevels, numEnemiesHitByChain, currentChainLevel + 1, chain.mChildren[i]);
            }
        }
    }
    
    private void ClearChainTree(int numChainLevels, int currentChainLevel, Chain chain)
    {
        // Check if bottom level was reached
        if (currentChainLevel == numChainLevels)
        {
            return;
        }     
        
        chain.mTarget = null;

        if (chain.mChildren != null)
        {
            for (int i = 0; i < chain.mChildren.Length; ++i)
            {
                ClearChainTree(numChainLevels, currentChainLevel + 1, chain.mChildren[i]);
            }
        }
    }
    
    /// <summary>
    /// Destroys the children before the node's own effect. It walks mChildren on every non-leaf
    /// level, as built by CreateChainTree.
    /// </summary>
    private void DestroyChainTree(int numChainLevels, int currentChainLevel, Chain chain)
    {
        // Check if bottom level was reached
        if (chain == null || currentChainLevel == numChainLevels)
        {
            return;
        }     

        // Check if current effect has children
        if (currentChainLevel < (numChainLevels - 1))
        {
            for (int i = 0; i < chain.mChildren.Length; ++i)
            {
                DestroyChainTree(numChainLevels, currentChainLevel + 1, chain.mChildren[i]);
            }          
        }
        
        if (chain != null && chain.mEffect != null)
        {
            Destroy(chain.mEffect.gameObject);
        }
    }
    
    /// <summary>
    /// Greedy assignment. Only the root picks its target relative to origin, since every other node
    /// receives its target from its parent. All children of a node claim the enemies nearest to
    /// that node's target before any grandchild picks. Example: with 7 nodes and 3 enemies, the
    /// root takes A (nearest the caster), its two children take B and C (nearest A), and no
    /// grandchild gets a target.
    /// </summary>
    private void AddCollidersToChainTree(List<Collider> colliderList, Vector3 origin, int numChainLevels, int currentChainLevel, Chain chain)
    {
        // Check if bottom level was reached
        if (currentChainLevel == numChainLevels)
        {
            return;
        }   
        
        if (colliderList == null)
        {
            Debug.LogError("Collider list provided is null!");
            return;
        }
        
        if (chain.mTarget == null)
        {
            Collider collider = GetClosestColliderAndRemoveFromList(origin, colliderList);
            chain.mTarget = (collider != null) ? collider.transform : null;
        }
        // The zero vector is used only when this node has no target.
        Vector3 position = (chain.mTarget != null) ? chain.mTarget.transform.position : Vector3.zero; 
        
        if (chain.mChildren != null)
        {
            for (int i = 0; i < chain.mChildren.Length; ++i)
            {
                Collider currentCollider = GetClosestColliderAndRemoveFromList(position, colliderList);
                chain.mChildren[i].mTarget = (currentCollider != null) ? currentCollider.transform : null; 
            }
            
            for (int i = 0; i < chain.mChildren.Length; ++i)
            {
                AddCollidersToChainTree(colliderList, position, numChainLevels, currentChainLevel + 1, chain.mChildren[i]);
            }
        }
    }
    
    /// <summary>
    /// Pre-order walk, so a parent's delay is set before its children read it. Nodes without a
    /// target are skipped, but their children are still visited.
    /// </summary>
    private void ProcessChainTree(int numChainLevels, int currentChainLevel, Chain chain)
    {
        // Check if bottom level was reached
        if (currentChainLevel == numChainLevels)
        {
            return;
        }   
        
        if (chain.mTarget != null && chain.mEffect != null)
        {
            // Example with defaults: level 0 has speed e^0 + 1 = 2, so it takes 0.5 s and starts
            // at 0. Level 1 has speed about 3.72, takes about 0.27 s and starts at 0.5 s. Level 2
            // starts at about 0.77 s.
            chain.mEffect.StartDelayInSec = (chain.mParent != null) ? chain.mParent.mEffect.StartDelayInSec + chain.mParent.mEffect.TimeToCompleteInSec : 0.0f;
            // The root ball starts at the player's pelvis; every other ball starts at its parent's
            // enemy.
            chain.mEffect.OriginTransform = (chain.mParent == null) ? mAmiraController.PelvisTransform : chain.mParent.mTarget;
            chain.mEffect.TargetTransform = chain.mTarget;
            chain.mEffect.TransitionSpeed = Mathf.Exp(currentChainLevel) + 1.0f;
            chain.mEffect.AttackDamage = mDamageAmount / Mathf.Pow(2.0f, currentChainLevel);
            chain.mEffect.gameObject.SetActive(true);
            // The coroutine runs on the ball's own object, so the delay is tied to that object.
            chain.mEffect.StartCoroutine(chain.mEffect.ActivateDelayed());
        }
        
        if (chain.mChildren != null)
        {
            for (int i = 0; i < chain.mChildren.Length; ++i)
            {
                ProcessChainTree(numChainLevels, currentChainLevel + 1, chain.mChildren[i]);
            }            
        }
    }
}
