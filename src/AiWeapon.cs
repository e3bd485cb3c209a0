/// <summary>
/// Extends Weapon with three read-only float distances: disiredDistance, minDist and maxDist.
/// </summary>
public interface AiWeapon : Weapon
{
    float disiredDistance
    {
        get;
    }

    float minDist
    {
        get;
    }

    float maxDist
    {
        get;
    }
}
