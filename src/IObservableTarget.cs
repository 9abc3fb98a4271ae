/*
 * Read-only view of a target's movement, combat and life state, plus its facing direction.
 */
using UnityEngine;

public interface IObservableTarget
{
    bool IsMoving {
		get;
	}
	
	bool IsRunning {
		get;
	}

    bool IsAttacking
    {
        get;
    }

    bool IsHit {
        get;
    }

    bool IsKnockdowned
    {
        get;
    }

    bool IsIdle {
		get;
	}

	bool IsDead {
		get;
	}

	Vector3 FacingDirection {
		get;
	}
}
