/// <summary>
/// Distinguishes a plain connection from one that modifies a node.
/// </summary>
public enum ConnectionType {
	Connection = 0,
	ModifyNode = 1
}
