public interface AiWeapon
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
