/** Result of calculating a path */
public enum PathCompleteState {
	/// <summary>
	/// Zero is NotCalculated, so a default value never reads as Complete.
	/// </summary>
	NotCalculated = 0,
	Error = 1,
	Complete = 2,
	Partial = 3
}
