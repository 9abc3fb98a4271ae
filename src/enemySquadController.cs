using System.Collections.Generic;
using System.Collections;
using UnityEngine;


public class enemySquadController : MonoBehaviour
{
  private const int mRandomSeed = 12345;   /** Seed used to initialize our random numbers.*/

  private int mNumWeakAttacks = 0;     // Number of weak attackers that are current attacking.
  private int mNumStrongAttacks = 0;   // Number of strong attackers that are current attacking.
  private int mNumWeakRespawn = 0;     // Number of weak units that are respawning
  private int mNumWeakRespawnMax = 1;

  [System.Serializable]
  public class DebugOptions
  {
    public static bool ShowPursuitActionStats = false;   /** Debug Gui display that shows each member's pursuit distance and time. */
    public static bool ShowSquadActionChanges = false;
  }

  public DebugOptions mDebugOptions = new DebugOptions();

  public int mWeakAttackMax = 2;    /** Maximum number of weak attackers that will carry out an attack action at a time.  */
  public int mStrongAttackMax = 1;  /** Maximum number of strong attackers that will carry out an attack action at a time.*/


  private IObservableTarget mTarget;           /** Observed squad target.*/
  public IObservableTarget Target
  {
    get { return mTarget; }
  }

  public bool CanWeakAttack
  {
    // Attack slots are free while fewer than the configured maximum are in use; a maximum of 0
    // blocks all weak attacks.
    get { return mNumWeakAttacks < mWeakAttackMax; }
  }

  public bool WeakAttacking
  {
    set
    {
      // Each true must be matched by one false; unmatched calls leave the count off and can block
      // attacks or let the count go negative.
      mNumWeakAttacks = (value == true) ? (mNumWeakAttacks + 1) : (mNumWeakAttacks - 1);
    }
  }

  public bool CanStrongAttack
  {
    get { return mNumStrongAttacks < mStrongAttackMax; }
  }

  public bool StrongAttacking
  {
    set
    {      
      mNumStrongAttacks = (value == true) ? (mNumStrongAttacks + 1) : (mNumStrongAttacks - 1);
    }
  }

  public bool CanWeakSpawn
  {
    // At most one weak unit may respawn at a time.
    get { return mNumWeakRespawn < mNumWeakRespawnMax; }
  }

  public bool WeakRespawning
  {
    set
    {
      mNumWeakRespawn = (value == true) ? (mNumWeakRespawn + 1) : (mNumWeakRespawn - 1);
    }
  }

  private GameObject mTargetGo = null;          /** Game object with target position*/
  public bool mDebug = false;

  // Squad members
  public int SquadCellsX = 4;
  public float SquadCellSize = 4f;

  private System.Collections.Generic.Queue<SquadMember> mSquad_members_free_pool = new System.Collections.Generic.Queue<SquadMember>();
  private bool m_ai_enabled = true;

  public bool EnableAI
  {
    get { return m_ai_enabled; }
    set { m_ai_enabled = value; }
  }


  private void OnDrawGizmos()
  {
    Vector3 p = this.transform.position;
    Vector3 p2 = p;
    p2.y += 50f;

    Gizmos.color = Color.white;
    Gizmos.DrawLine(p, p2);
  }


  /// Randomization.
	private RandomGenerator mRandom = new RandomGenerator(mRandomSeed); /**< Random number sequence object for this squad controller.*/

  /// Generates the same random sequence on the next call that was generated the first time.
  /// Needed so playback works.
  private void ResetRandoms()
  {
    mRandom.Reset();   // Start random sequence over from the beginning.
  }

  
  // Each enemy calls this when adding itself to this manager.
  public void AddSquadMember(enemyController squad_member_controller)
  {
    // Lazy setup: the member list and shapes only exist after the first add, so list and shape
    // getters return null before then.
    if (!m_initialized)
    {
      InitSquad();
    }

    SquadMember new_squad_member = null;
    if (mSquad_members_free_pool.Count > 0)
    {
      new_squad_member = mSquad_members_free_pool.Dequeue();
    }
    else
    {
      new_squad_member = new SquadMember();
    }

    new_squad_member.Controller = squad_member_controller;
    // The formation index is the lowest index no current member holds, so the first member takes
    // slot 0. Indices are not reassigned when members leave.
    int free_formation_id = GetFreeFormationId();
    new_squad_member.PursueFormationId = free_formation_id;
    new_squad_member.EngageFormationId = free_formation_id;
    // Drawn from the squad's seeded sequence, so the same order of adds gives the same patience
    // values after a reset.
    new_squad_member.Patience = mRandom.Range(1.0f, 3.0f);

    mSquad_members.AddMember(new_squad_member);

    // Reshaping after every add rerolls all formation offsets, so existing members' slots move
    // whenever one joins.
    UpdateFormationShapes();
  }


  // Lowest formation index not held by any current member.
  private int GetFreeFormationId()
  {
    int id = 0;
    while (mSquad_members.Exists(m => m.PursueFormationId == id || m.EngageFormationId == id))
    {
      id++;
    }
    return id;
  }


  // Each enemy calls this when removing itself from this manager.
  public void RemoveSquadMember( enemyController squadMemberController)
  {
    for (int i = 0; i < mSquad_members.Count; i++)
    {
      SquadMember squad_member = mSquad_members[i];
      if(squad_member.Controller == squadMemberController)
      {
        mSquad_members.RemoveMember( squad_member );
        break;
      }
    }
  }

  public void RemoveAllMembers()
  {
    mSquad_members.RemoveAllMembers();
  }

  public GameObject GetTarget()
  {
    return mTargetGo;
  }

  public Vector3 GetTargetPosition()
  {
    Vector3 target_position = Vector3.zero;
    if (mTargetGo != null)
    {
      target_position = mTargetGo.transform.position;
    }
    return target_position;
  }


  public Vector3 GetTargetPositionXZ()
  {
    Vector3 target_position_xz = GetTargetPosition();
    target_position_xz.y = 0.0f;
    return target_position_xz;
  }


  public Vector3 GetPosition()
  {
    return transform.position;
  }

  public Vector3 GetPositionXZ()
  {
    Vector3 squad_position_xz = transform.position;
    squad_position_xz.y = 0.0f;
    return squad_position_xz;
  }


  public enemyController FindEnemyWithoutStatusBuffs()
  {
    enemyController enemy_no_buffs = null;
    for (int i = 0; i < mSquad_members.Count; i++)
    {
      SquadMember squad_member = mSquad_members[i];
      enemyController.EnemyType enemy_type = squad_member.EnemyType;
      // Members are skipped by their cached type, captured when the controller was assigned.
      if( enemy_type == enemyController.EnemyType.Commander )
      {  // Commander can have buffs.
         // Once we have the defensive buff algorithm programmed in we may want a 
         // commander with no buff so he can recieve a buff.
         // For now ignore commanders.
        continue;
      }

      enemyController enemy = squad_member.Controller;
      if (enemy != null)
      {
        // Only weak units that are on screen with neither buff qualify; the first such member in
        // list order is returned, or null if none.
        if (enemy.GetEnemyType() == enemyController.EnemyType.Weak)
        {
          // A unit with no buffs?
          if (enemy.HasArmorBuff == false && enemy.HasAttackBuff == false)
          {
            // Is this unit on screen?
            bool on_screen = enemy.IsOnScreen();
            if (on_screen == true)
            {
              enemy_no_buffs = enemy;
              break;
            }
          }
        }
      }
    }

    return enemy_no_buffs;
  }


  public SquadMember FindSquadMember(enemyController squadMemberController)
  {
    SquadMember found_member = null;
    for (int i = 0; i < mSquad_members.Count; i++)
    {
      SquadMember squad_member = mSquad_members[i];
      if (squad_member.Controller == squadMemberController)
      {
        found_member = squad_member;
        break;
      }
    }

    return found_member;
  }

  /// Allow access to squad member objects.
  public SquadMemberList GetSquadMembers()
  {
    // Dead members are pruned on every read, so callers only see living members and the type
    // counts stay in step.
    mSquad_members.RemoveDeadMembers();
    return mSquad_members;
  }


  public int GetSquadMembersCountByType(enemyController.EnemyType type)
  {
    int count = 0;
    if (mSquad_members != null)
    {
      count = mSquad_members.GetMemberCountByType(type);
    }

    return count;
  }

  public static float GetDistanceSqrdToTargetXZ(Vector3 position1, Vector3 position2)
  {
    // Remove y-component.
    Vector3 ignore_y1 = position1;
    ignore_y1.y = 0.0f;

    Vector3 ignore_y2 = position2;
    ignore_y2.y = 0.0f;

    // No need to do sqrt in Vector3 magnitude calculation.  Use squared distance.
    float distance_sqrd = (ignore_y1 - ignore_y2).sqrMagnitude;

    return distance_sqrd;
  }

  public float GetDistanceSqrdToTargetXZ(Vector3 target_position)
  {
    float distance_sqrd = GetDistanceSqrdToTargetXZ(transform.position, target_position);

    return distance_sqrd;
  }

  public float GetDistanceSqrdToTarget()
  {
    float distance_to_target = 999999.9f;
    if (mTargetGo != null)
    {
      distance_to_target = GetDistanceSqrdToTargetXZ(mTargetGo.transform.position);
    }

    return distance_to_target;
  }


  public Vector3 GetDirectionToTarget(Vector3 target_position)
  {
    Vector3 target_dir = target_position - transform.position;
    target_dir.Normalize();

    return target_dir;
  }

  public Vector3 GetDirectionToTarget()
  {
    // Zero vector when there is no target; callers get no direction rather than a normalized
    // garbage value.
    Vector3 target_dir = new Vector3(0.0f, 0.0f, 0.0f);

    if (mTargetGo != null)
    {
      target_dir = GetDirectionToTarget(mTargetGo.transform.position);
    }

    return target_dir;
  }


  /// <summary>
  /// Gets a random formation position.
  /// </summary>
  /// <returns>The random formation position.</returns>
  /// <param name="origin">World position of enemeny squad center.</param>
  /// <param name="direction">Sets base horizontal direction for this formation position.</param>
  /// <param name="minDistance">Minimum distance from squad center.</param>
  /// <param name="maxDistance">Maximum distance from squad center.</param>
  /// <param name="minAngle">Minimum degrees the that formation position can be offset.</param>
  /// <param name="maxAngle">Maximum degrees the that formation position can be offset.</param>
  public Vector3 GetRandomFormationPosition(Vector3 origin, Vector3 direction, float minDistance, float maxDistance, float minAngle, float maxAngle)
  {
    // Angle is about the world up axis, so the direction is swung in the horizontal plane; with a
    // unit direction the result lies between min and max distance from origin.
    Quaternion angle = Quaternion.AngleAxis(mRandom.Range(minAngle, maxAngle), Vector3.up);
    float distance = mRandom.Range(minDistance, maxDistance);
    return (origin + (((angle * direction) * distance)));
  }


  /// <summary>
  /// Gets a random formation position.
  /// </summary>
  /// <returns>The random formation position.</returns>
  /// <param name="index">formation index.</param>
  public Vector2 GetEngageFormationPosition(int index)
  {
    Vector2 formation_offset_position = m_engage_shape.GetFormationPosition(index);

    return formation_offset_position;
  }

  public Vector2 GetEngageFormationPosition(int index, float cell_pos_x, float cell_pos_y)
  {
    Vector2 formation_offset_position = m_engage_shape.GetFormationPosition(index, cell_pos_x, cell_pos_y);

    return formation_offset_position;
  }

  public Vector3 GetEngageWorldFormationPosition(int index)
  {
    Vector3 squad_center = GetPosition();
    Vector2 engage_formation_offset_position = GetEngageFormationPosition(index);
    // The ring offset's y maps to world z and is added to the squad centre, so the height is the
    // squad's own.
    Vector3 engage_world_position = new Vector3(engage_formation_offset_position.x, 0.0f, engage_formation_offset_position.y) + squad_center;

    return engage_world_position;
  }

  public Vector3 GetEngageWorldFormationPosition(int index, float cell_pos_x, float cell_pos_y)
  {
    Vector3 squad_center = GetPosition();
    Vector2 engage_formation_offset_position = GetEngageFormationPosition(index, cell_pos_x, cell_pos_y);
    Vector3 engage_world_position = new Vector3(engage_formation_offset_position.x, 0.0f, engage_formation_offset_position.y) + squad_center;

    return engage_world_position;
  }

  public Vector2 GetDefendFormationPosition(int index)
  {
    Vector2 formation_offset_position = m_defend_shape.GetFormationPosition(index);

    return formation_offset_position;
  }

  public Vector2 GetPursueFormationPosition(int index)
  {
    Vector2 formation_offset_position = m_pursue_shape.GetFormationPosition(index);

    return formation_offset_position;
  }

  public Vector3 GetPursuitWorldFormationPosition(int index, Vector3 targetPosition)
  {
    Vector2 pursue_world_offset_position = GetPursueFormationPosition(index);
    // The rectangle is built in the squad's local space and subtracted from the target, so slots
    // trail behind the target opposite the squad's facing.
    Vector3 pursue_world_position = (targetPosition + transform.position) - transform.TransformPoint(pursue_world_offset_position.x, 0.0f, pursue_world_offset_position.y);     

    return pursue_world_position;
  }

  public Vector3 GetDefendWorldFormationPosition(int index, Vector3 centerWorldPosition)
  {
    Vector2 defend_world_offset_position = GetDefendFormationPosition(index);
    // Defend slots are placed flat at height zero around the given centre with no rotation; the
    // offset's y becomes world z.
    Vector3 defend_world_position = new Vector3(centerWorldPosition.x + defend_world_offset_position.x, 0.0f, centerWorldPosition.z + defend_world_offset_position.y);

    return defend_world_position;
  }


  public FormationRectangle GetPursueFormationShape()
  {
    return m_pursue_shape;
  }

  public FormationRing GetEngageFormationShape()
  {
    return m_engage_shape;
  }

  public FormationRectangle GetDefendFormationShape()
  {
    return m_defend_shape;
  }


  public bool RequestNewEngageTargetPosition(enemyController squadMemberController, out Vector3 newPosition)
  {
    SquadMember squad_member = FindSquadMember(squadMemberController);

    // Choose a new target position for this squad member.
    newPosition = Vector3.zero;
    if (squad_member != null)
    {
      // Get a new random engage position.
      newPosition = GetEngageWorldFormationPosition(squad_member.EngageFormationId);

      return true;
    }

    return false;
  }

  /// <summary>
  /// Requests a new engage target position.
  /// </summary>
  /// <param name="squadMemberController">Squad member requesting a new engage target.</param>
  public void RequestNewEngageTargetPosition(enemyController squadMemberController)
  {
    SquadMember squad_member = FindSquadMember(squadMemberController);
    if (squad_member != null)
    {
      // Get a new random engage position.
      Vector3 new_target_position = GetEngageWorldFormationPosition(squad_member.EngageFormationId);
    }

  }

  /// <summary>
  /// Randomizes the engage formation.
  /// </summary>
  public void RandomizeEngageFormation()
  {
    m_engage_shape.GenerateNewFormationPositions();
  }

  /// <summary>
  /// Randomizes the pursue formation.
  /// This is to create some more randomness when commander states change
  /// </summary>
  public void RandomizePursuitFormation()
  {
    m_pursue_shape.GenerateNewFormationPositions();
  }

  public class SquadMember
  {
    private enemyController m_controller = null;
    public enemyController Controller
    {
      get { return m_controller; }
      set
      {
        m_controller = value;
        UpdateEnemyType();
      }
    }

      

    private int m_defend_formation_id;
    public int DefendFormationId
    {
      get { return m_defend_formation_id; }
      set { m_defend_formation_id = value; }
    }

    private int m_pursue_formation_id;
    public int PursueFormationId
    {
      get { return m_pursue_formation_id; }
      set { m_pursue_formation_id = value; }
    }

    private int m_engage_formation_id;
    public int EngageFormationId
    {
      get { return m_engage_formation_id; }
      set { m_engage_formation_id = value; }
    }

    private enemyController.EnemyType m_enemy_type = enemyController.EnemyType.Unknown;  // Squad member type.
    public enemyController.EnemyType EnemyType
    {
      get { return m_enemy_type; }
    }

    public Vector3 Position
    {
      get
      {
        // Error out if we can't get the position.
        Vector3 position = new Vector3(999999.9f, 999999.9f, 999999.9f);
        
        // If we don't have a valid controller, just return our default error position.
        if (m_controller != null)
        {
          // Return squad member position.
          position = m_controller.GetPosition();
        }

        return position;
      }
    }

    private float m_distance_to_target_sqrd = 0.0f;  // Squared distance between the squad member and its target.
    public float DistanceToTargetSqrd
    {
      get { return m_distance_to_target_sqrd; }
      set { m_distance_to_target_sqrd = value; }
    }

    private float m_patience = 0.0f;                 // How long this squad member will stay aggravated.
    public float Patience
    {
      get { return m_patience; }
      set { m_patience = value; }
    }

    public bool IsAlive
    {
      get
      {
        bool is_alive = false;
        if (m_controller != null)
        {
          // A member with no controller counts as dead and is removed by the next prune.
          is_alive = !m_controller.IsDead;
        }

        return is_alive;
      }
    }

    public void SetAction(string state_id)
    {
      if (m_controller != null)
      {
      }

    }

    public Vector3 GetEngageTargetPosition()
    {
      Vector3 engage_target_position = Vector3.zero;

      return engage_target_position;
    }

    public Vector3 GetPursueTargetPosition()
    {
      Vector3 pursue_target_position = Vector3.zero;

      return pursue_target_position;
    }

    public void SetPursueTargetPosition(Vector3 pursue_target_position)
    {
    }


    public Vector3 GetDefendPosition()
    {
      Vector3 defend_position = Vector3.zero;

      return defend_position;
    }

    public void SetDefendPosition(Vector3 defend_position)
    {
    }

    // Caches enemy type and updates it only when squad members are added.
    private void UpdateEnemyType()
    {
      if (m_controller != null)
      {
        // Don't want to fetch for every eval.
        m_enemy_type = m_controller.GetEnemyType();
      }
      else
      {
        m_enemy_type = enemyController.EnemyType.Unknown;
      }
    }
  }


  public class SquadMemberList : List<SquadMember>
  {
    /// <summary>
    /// Indexed by type value, so every type must be below NumEnemyTypes.
    /// </summary>
    private int[] m_members_counter = new int[(int)(enemyController.EnemyType.NumEnemyTypes)];  // Members by type.
    private Queue<SquadMember> mRemovedMemberCollector = null;   // Collects removed elements so they can be recycled.
    private int[] mMembersRemovedCount = new int[(int)(enemyController.EnemyType.NumEnemyTypes)];  // Removed members by type.

    public SquadMemberList(Queue<SquadMember> removedObjectsCollector = null)
    {
      mRemovedMemberCollector = removedObjectsCollector;

      for (int i = 0; i < (int)(enemyController.EnemyType.NumEnemyTypes); i++)
      {
        m_members_counter[i] = 0;   // Set the count to zero.
        mMembersRemovedCount[i] = 0;
      }
    }

    public int GetMemberCountByType(enemyController.EnemyType type)
    {
      return m_members_counter[(int)type];
    }

    public void AddMember(SquadMember member)
    {
      // Counts by the cached type; removal must use the same type or the counts drift.
      m_members_counter[(int)member.EnemyType]++;
      Add(member);
    }

    public void AddMemberIfUnique(SquadMember member)
    {
      if (!Contains(member))
      {
        AddMember(member);
      }
    }

    public void RemoveMember(SquadMember member)
    {
      m_members_counter[(int)member.EnemyType]--;
      // Controller must be non-null here; the member is handed to the pool after its back
      // reference is cleared.
      member.Controller.Squad = null;                // Each enemy controller has a reference back to its squad, set to null since squad removed.

      if (mRemovedMemberCollector != null)
      {
        // Hand the squad member to the collector so it can be recycled.
        mRemovedMemberCollector.Enqueue(member);
      }

      Remove(member);
    }

    public void RemoveDeadMembers()
    {
      for (int i = Count - 1; i >= 0; i--)
      {
        SquadMember member = this[i];
        if (!member.IsAlive)
        {
          m_members_counter[(int)member.EnemyType]--;
          // Walks backwards so RemoveAt does not shift members still to be visited.
          member.Controller.Squad = null;                 // Each enemy controller has a reference back to its squad, set to null since squad removed.

          if (mRemovedMemberCollector != null)
          {
            // Hand the squad member to the collector so it can be recycled.
            mRemovedMemberCollector.Enqueue(this[i]);
          }

          RemoveAt(i);
        }
      }
    }

    public void RemoveAllMembers()
    {
      // Reset enemy counts.
      // We only want this count to reflect alive squad members.
      for (int i = 0; i < (int)(enemyController.EnemyType.NumEnemyTypes); i++)
      {
        m_members_counter[i] = 0;   // Set the count to zero.
      }

      for (int i = Count - 1; i >= 0; i--)
      {
        if (mRemovedMemberCollector != null)
        {
          // Hand the squad member to the collector so it can be recycled.
          mRemovedMemberCollector.Enqueue(this[i]);
        }

        RemoveAt(i);
      }
    }

    public void SetMembersAction(string state_id)
    {
      for (int i = 0; i < Count; i++ )
      {
        SquadMember squad_member = this[i];
        squad_member.SetAction(state_id);
      }
    }

    public static SquadMember FindClosestMemberToTargetXZ(List<SquadMember> squad_members, Vector3 target_position)
    {
      SquadMember closest_squad_member = null;
      // Members farther than about 31,600 units, whose squared distance exceeds this start, are
      // never chosen; ties go to the later member because of the less-or-equal test.
      float min_distance_sqrd = 1e+9f;

      for (int i = 0; i < squad_members.Count; i++)
      {
        SquadMember squad_member = squad_members[i];
        Vector3 squad_member_position = squad_member.Position;
        float distance_sqrd = enemySquadController.GetDistanceSqrdToTargetXZ(squad_member_position, target_position);
        if (distance_sqrd <= min_distance_sqrd)
        {
          closest_squad_member = squad_member;
          min_distance_sqrd = distance_sqrd;
        }
      }

      return closest_squad_member;
    }

  }
      
  public class FormationRectangle
  {
    // Formation shape.

    public class Cell
    {
      public Vector2 mFormationOffset;
    }
    
    /// <summary>
    /// Capacity 20 sets how many cells are pre-created; more are added when the grid grows, never
    /// removed.
    /// </summary>
    private List<Cell> mCells = new List<Cell>(20);

    private const int mRandomSeed = 12345;   /** Seed used to initialize our random numbers.*/
    private RandomGenerator mRandom = new RandomGenerator(mRandomSeed);

    public FormationRectangle()
    {
      for (int i = 0; i < mCells.Capacity; i++)
      {
        mCells.Add(new Cell());
      }
    }

    private float m_width = 0.0f;
    public float Width
    {
      get { return m_width; }
      set
      {
        m_width = value;
        UpdateCellValues();
      }
    }

    private float m_length = 0.0f;
    public float Length
    {
      get { return m_length; }
      set
      {
        m_length = value;
        UpdateCellValues();
      }
    }

    private int m_num_cells_x = 0;
    public int NumCellsX
    {
      get { return m_num_cells_x; }
      set
      {
        m_num_cells_x = value;
        UpdateCellValues();
      }
    }

    private int m_num_cells_y = 0;
    public int NumCellsY
    {
      get { return m_num_cells_y; }
      set
      {
        m_num_cells_y = value;
        UpdateCellValues();
      }
    }

    private Vector2 m_cells_top_left = new Vector2();      // Top-left cell position relative to formation center.
    private float m_cell_width = 0.0f;                     // Width of a cell.
    private float m_cell_length = 0.0f;                    // Length of a cell.

    public Vector2 GetFormationPosition(int index)
    {
      Vector2 formation_offset_position = Vector3.zero;

      // Valid index?
      if (index < (m_num_cells_x * m_num_cells_y))
      {
        // Get offset from cells top-left position.
        int row = index / NumCellsX;
        int column = index - (row * NumCellsX);
        float column_pos = column + 0.5f;
        float row_pos = row + 0.5f;

        formation_offset_position.x = m_cells_top_left.x + (column_pos * m_cell_width);
        // Rows run toward negative y from the top edge at 0, so the rectangle lies entirely on one
        // side of the centre.
        formation_offset_position.y = m_cells_top_left.y - (row_pos * m_cell_length);

        // Add random offset.
        formation_offset_position += mCells[index].mFormationOffset;
      }

      return formation_offset_position;
    }

    public void GenerateNewFormationPositions()
    {
      // Make a random position for each of our cells.
      // Cells contian an offset vector that can be added to the
      // position.  This offset shouldn't be greater than the dimensions of the cell.
      for (int i = 0; i < m_num_cells_x; i++)
      {
        for (int j = 0; j < m_num_cells_y; j++)
        {
          // Get random offset.
          float offsetRandomX = mRandom.Range(-1.0f, 1.0f);
          float offsetRandomY = mRandom.Range(-1.0f, 1.0f);

          // Scale to cell dimensions.
          // This is our offset, it can't be greater than the width of the cell.
          float offsetX = offsetRandomX * (m_cell_width * 0.5f); 
          // Both offset axes scale by cell width, so the random shift is up to half a cell width
          // each way.
          float offsetY = offsetRandomY * (m_cell_width * 0.5f);

          // Create a new position offset.
          mCells[i + (j * m_num_cells_x)].mFormationOffset = new Vector2(offsetX, offsetY);
        }
      }
    }

    private void UpdateCellValues()
    {
      // Calculate top left corner of formation (relative to formation center).
      // Driection of movement is at (0,0) relative to formation center.
      // We need to calculate a new rectangle facing the origin.
      float half_width = m_width * 0.5f;
      m_cells_top_left = new Vector2(-half_width, 0);

      // Find width and height of cell.
      m_cell_width = m_width / m_num_cells_x;
      m_cell_length = m_length / m_num_cells_y;

      int num_cells_needed = m_num_cells_x * m_num_cells_y;
      // Positions regenerate only once both counts are set; until then the cells keep their old
      // offsets.
      if (num_cells_needed > 0)
      {
        // Calculate cell postion and offset.
        // Formation may have been changed.
        // We'll add more cells if necessary.
        int num_cells_missing = num_cells_needed - mCells.Count;
        for (int i = 0; i < num_cells_missing; i++)
        {
          mCells.Add(new Cell());
        }

        GenerateNewFormationPositions();
      }
   }
  }

  public class FormationRing
  {
    // Formation shape.
    public class Cell
    {
      public float StartAngle;
      public float EndAngle;
      public float StartRadius;
      public float EndRadius;

      public Vector2 CellPosition;
      public Vector2 FormationPosition;
    }

    private List<Cell> mCells = new List<Cell>(20);

    private const int mRandomSeed = 12345;   /** Seed used to initialize our random numbers.*/
    private RandomGenerator mRandom = new RandomGenerator(mRandomSeed);

    public FormationRing()
    {
      for (int i = 0; i < mCells.Capacity; i++)
      {
        mCells.Add(new Cell());
      }
    }


    private float m_inner_radius = 0.0f;
    public float InnerRadius
    {
      get { return m_inner_radius; }
      set
      {
        m_inner_radius = value;
        UpdateFormationValues();
      }
    }

    private float m_outer_radius = 0.0f;
    public float OuterRadius
    {
      get { return m_outer_radius; }
      set
      {
        m_outer_radius = value;
        UpdateFormationValues();
      }
    }

    private int m_num_cells_x = 0;
    public int NumCellsX
    {
      get { return m_num_cells_x; }
      set
      {
        m_num_cells_x = value;
        UpdateFormationValues();
      }
    }

    private int m_num_cells_y = 0;
    public int NumCellsY
    {
      get { return m_num_cells_y; }
      set
      {
        m_num_cells_y = value;
        UpdateFormationValues();
      }
    }

    public int NumPositions
    {
      get { return m_num_cells_x * m_num_cells_y; }
    }


    public Vector2 GetFormationPosition(int index)
    {
      Vector2 formation_offset_position = Vector3.zero;

      // Valid index?
      if (index < NumPositions)
      {
        formation_offset_position = mCells[index].FormationPosition;
      }

      return formation_offset_position;
    }

    /**
     * @fn public Vector2 GetFormationPosition(int index, float cell_pos_x, float cell_pos_y)
     * 
     * @brief Gets the formation position.
     * 
     * @param index          Cell index.
     * @param cell_pos_x     [0.0 - 1.0] inside cell along x-axis.
     * @param cell_pos_y     [0.0 - 1.0] inside cell along y-axis.
     * 
     * @return The formation position.
     */
    public Vector2 GetFormationPosition(int index, float cell_pos_x, float cell_pos_y)
    {
      Vector2 formation_offset_position = Vector3.zero;

      // Valid index?
      if (index < NumPositions)
      {
        // Fractions 0 to 1 across the sector and radial band; values outside extrapolate past the
        // cell.
        float angle_in_rad = Mathf.Lerp(mCells[index].StartAngle, mCells[index].EndAngle, cell_pos_x);   
        float radius = Mathf.Lerp(mCells[index].StartRadius, mCells[index].EndRadius, cell_pos_y);   

        // Get offset from center.
        formation_offset_position.x = Mathf.Cos(angle_in_rad) * radius;
        formation_offset_position.y = Mathf.Sin(angle_in_rad) * radius;
      }

      return formation_offset_position;
    }


    public void GenerateNewFormationPositions()
    {
      // Make a random position for each of our cells.
      // Cells contian an offset vector that can be added to the
      // position.  This offset shouldn't be greater than the dimensions of the cell.
      for (int y = 0; y < m_num_cells_y; y++)
      {
        for (int x = 0; x < m_num_cells_x; x++)
        {
          int index = x + (y * m_num_cells_x);

          // Get random offset to cell area.
          float offsetRandomX = mRandom.Range(0.0f, 1.0f);
          float offsetRandomY = mRandom.Range(0.0f, 1.0f);

          // Calculate random formation position.
          mCells[index].CellPosition = new Vector2(offsetRandomX, offsetRandomY);
          // The chosen spot is stored so the single-argument lookup returns a fixed point until
          // the next reroll.
          mCells[index].FormationPosition = GetFormationPosition(index, offsetRandomX, offsetRandomY);
        }
      }
    }

    private void UpdateFormationValues()
    {
      // Can't have less than one cell in x direction.
      if (m_num_cells_x < 1)
      {
        m_num_cells_x = 1;
      }

      // Can't have less than one cell in y direction.
      if (m_num_cells_y < 1)
      {
        m_num_cells_y = 1;
      }

      int num_cells_needed = m_num_cells_x * m_num_cells_y;
      if( num_cells_needed > 0 )
      {
        // Calculate cell postion and offset.
        // Formation may have been changed.
        // We'll add more cells if necessary.
        int num_cells_missing = num_cells_needed - mCells.Count;
        for( int i = 0; i < num_cells_missing; i++)
        {
          mCells.Add(new Cell());
        }

        // Divide full circle into a number of cells.
        float angular_cell_width_in_rad = Mathf.Deg2Rad * 360 / m_num_cells_x;
        float half_angular_cell_width_in_rad = angular_cell_width_in_rad * 0.5f;

        // Adjust values on each cell.
        float radial_size = m_outer_radius - m_inner_radius;
        float radial_cell_length = radial_size / m_num_cells_y;
        for( int y = 0; y < m_num_cells_y; y++)
        {
          for (int x = 0; x < m_num_cells_x; x++)
          {
            int index = x + (y * m_num_cells_x);

            // Wrap values.
            float cell_center_angle = x * angular_cell_width_in_rad;
            mCells[index].StartAngle = cell_center_angle - half_angular_cell_width_in_rad;   
            mCells[index].EndAngle = cell_center_angle + half_angular_cell_width_in_rad;   

            // Rows split the band evenly: with radii 0.75 and 1.25 and 2 rows, row 0 spans 0.75 to
            // 1.0 and row 1 spans 1.0 to 1.25.
            mCells[index].StartRadius = m_inner_radius + (y * radial_cell_length);      
            mCells[index].EndRadius = m_inner_radius + ((y + 1) * radial_cell_length);      
          }
        }

        GenerateNewFormationPositions();
      }
    }
  }


  private SquadMemberList mSquad_members = null;   /** List of soldier squad members. */

  private bool m_initialized = false;

  /// Squad formation spaces.
  private FormationRectangle m_defend_shape = null;
  private FormationRectangle m_pursue_shape = null;
  private FormationRing m_engage_shape = null;
 
  
  void InitSquad()
  {
    mRandom = new RandomGenerator(mRandomSeed);
    mSquad_members = new SquadMemberList(mSquad_members_free_pool);

    // Create the target pursuit formation.
    m_pursue_shape = new FormationRectangle();

    // Create the engage formation shape.
    m_engage_shape = new FormationRing();

    // Create the defend formation.
    m_defend_shape = new FormationRectangle();

    m_ai_enabled = true;

    // Save the squad's position.
    // This will be used to reset the squad in playback.
    if (!m_saved_initial_squad_position)
    {
      m_initial_squad_position = transform.localPosition;
      m_saved_initial_squad_position = true;
    }

    m_initialized = true;
  }

  // Updates the formation shapes values to match number of squad members.
  void UpdateFormationShapes()
  {
    // Divide squad members between a specified number of cells in x direction.
    // Calculate number of cells outside centered row.
    int num_members = mSquad_members.Count;
    int num_cells_x = SquadCellsX;
    // Always one more row than full rows, so the last partly filled row fits: 4 cells across with
    // 8 members gives 8 / 4 + 1 = 3 rows, and 7 members gives 2 rows.
    int num_cells_y = (num_members / num_cells_x) + 1;

    // Set defend formation values.
    m_defend_shape.Width = num_cells_x * SquadCellSize;
    m_defend_shape.Length = num_cells_y * SquadCellSize;
    m_defend_shape.NumCellsX = num_cells_x;
    m_defend_shape.NumCellsY = num_cells_y;

    // Set the pursue formation values.
    m_pursue_shape.Width = num_cells_x * SquadCellSize;
    m_pursue_shape.Length = num_cells_y * SquadCellSize;
    m_pursue_shape.NumCellsX = num_cells_x;
    m_pursue_shape.NumCellsY = num_cells_y;

    // Set the engage formation.
    m_engage_shape.InnerRadius = 0.75f;
    m_engage_shape.OuterRadius = 1.25f;
    
    // Two engage members in each square.
    m_engage_shape.NumCellsX = (num_members + 1) / 2;    // Round up.
    m_engage_shape.NumCellsY = 2;
  }

  private bool m_saved_initial_squad_position = false;
  private Vector3 m_initial_squad_position = new Vector3();
  private void ResetSquadPosition()
  {
    // Without a saved position there is nothing to restore, so the squad stays where it is and an
    // error is logged.
    if (m_saved_initial_squad_position == true)
    {
      transform.localPosition = m_initial_squad_position;
    }
    else
    {
      Debug.LogError("Squad position wasn't saved during initialization!");
    }
  }
}
