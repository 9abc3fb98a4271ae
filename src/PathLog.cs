/** How much path information is logged */
public enum PathLog {
	None = 0,
	Normal = 1,
	Heavy = 2,
	InGame = 3,
	/// <summary>
	/// The numbers don't rank verbosity: OnlyErrors is 4, above Heavy.
	/// </summary>
	OnlyErrors = 4
}
