/// <summary>
/// Pairs a fade's target value with its duration.
/// </summary>
public struct FadeInfo
{
	public float targetValue;
	public float duration;
	
	public FadeInfo(float targetValue, float duration)
	{
		this.targetValue = targetValue;
		this.duration = duration;
	}
}
