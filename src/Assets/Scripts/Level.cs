/*
 * Plain data for one generated level: its target length, and the ordered road or empty lanes with
 * each road's traffic settings.
 */
using System.Collections.Generic;

public class VerticleRoadInfo
{
    public VerticleType type;
    public int howManyCarOnLine;
    public float minDistanceBetweenCars;
    public float minCarSpeed;
}
public class Level
{
    public int distance;
    public List<VerticleRoadInfo> verticlesRoads;
    public Level()
    {
        verticlesRoads = new List<VerticleRoadInfo>();
    }
}
