/// <summary>
/// Four direction values, with LEFT as zero and the rest numbered in order.
/// </summary>
public enum MoveDirection
{
	LEFT = 0,
	RIGHT,
	TOP,
	BOTTOM,
}
