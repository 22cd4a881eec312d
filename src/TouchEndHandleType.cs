/// <summary>
/// Two touch-end handling values, with Still as zero and BackToStart as one.
/// </summary>
public enum TouchEndHandleType
{
	kTouchEndHandleTypeStill = 0,
	kTouchEndHandleTypeBackToStart,
}
