/*
 * Builds each level and runs its traffic. GetLevelInfo asks LevelParameters for alternating runs
 * of road and empty lanes, CreateLevel lays the road lanes along z and fills them with cars, and
 * Update advances every active car each frame outside the tutorial. Roads and cars are pooled: the
 * Spawn methods pop a passive object or instantiate a prefab and add it to the active list, and
 * ClearLevel returns everything to the passive lists by type. Car reads the static spawn bounds to
 * wrap cars across the road.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LevelManager : MonoBehaviour {

    public GameObject verticleRoadPrefab;
    public GameObject carPrefab;
    public GameObject carPrefabShort;
    public GameObject carPrefabMiddle;
    public GameObject carPrefabLong;
    public Transform finishLine;

    public List<Car> activeCars;
    public List<Car> passiveCars;

    public List<Car> passiveCarsShort;
    public List<Car> passiveCarsMiddle;
    public List<Car> passiveCarsLong;

    public List<Transform> activeRoads;
    public List<Transform> passiveRoads;

    public static float leftSpawnPos = -10;
    public static float rightSpawnPos = 10;

    /// <summary>
    /// This is set in Start, so other scripts can use it only after this object has started.
    /// </summary>
    public static LevelManager instance;
    void Start()
    {
        instance = this;
        CreateLevel();
    }

    void Update()
    {
        // During the tutorial cars are never advanced, so they stay where CreateLevel placed them.
        if (LevelParameters.OnTutorial)
            return;
        for (int i=0;i<activeCars.Count;i++)
        {
            activeCars[i].MyUpdate();
        }
    }
    public Level GetLevelInfo()
    {
        Level levelInfo = new Level();
        levelInfo.distance = LevelParameters.GetLevelDistance();
        int lengthCounter = 0;
        bool roadType = true;
        // Lanes are added a whole run at a time, so the list can pass distance: with distance 70
        // and 68 lanes, a run of 3 roads ends at 71. Runs alternate between road and empty,
        // starting with road.
        while (lengthCounter < levelInfo.distance)
        {
            if (roadType)
            {
                int line = LevelParameters.GetVerticleRoadSequence();
                for (int i=0;i<line;i++)
                {
                    VerticleRoadInfo v = new VerticleRoadInfo();
                    v.type = VerticleType.road;
                    v.howManyCarOnLine = LevelParameters.GetHowManyCarOnLine();
                    v.minDistanceBetweenCars = LevelParameters.GetMinDistanceBetweenCars();
                    // Each road lane's speed gets an extra random 0 to 0.05, so neighbouring lanes
                    // move at slightly different speeds.
                    v.minCarSpeed = LevelParameters.GetMinCarSpeed()+UnityEngine.Random.Range(0,.05f);
                    levelInfo.verticlesRoads.Add(v);
                    lengthCounter += 1;
                }
            }
            else
            {
                int line = LevelParameters.GetVerticleEmptySequence();
                if(line!=0)
                {
                    for (int i = 0; i < line; i++)
                    {
                        VerticleRoadInfo v = new VerticleRoadInfo();
                        v.type = VerticleType.bg;
                        levelInfo.verticlesRoads.Add(v);
                        lengthCounter += 1;
                    }
                }
            }
            roadType = !roadType;
        }
        return levelInfo;
    }
    public void CreateLevel()
    {
        Level level = GetLevelInfo();
        float lastZRoads = 0;
        for (int i=0;i< level.verticlesRoads.Count;i++)
        {
            if (level.verticlesRoads[i].type == VerticleType.road)
            {
                Transform v = SpawnRoad();
                // z uses the index over all entries, empty ones included, so each empty entry
                // leaves a 1.5 unit gap; entry 0 sits at z 9 and entry 4 at z 15.
                v.position = new Vector3(0,0,9+i*1.5f);
                lastZRoads = v.position.z;
                VerticleRoadInfo verticleInfo = level.verticlesRoads[i];

                int howManyCarsRight = 0;
                int howManyCarsLeft = 0;
                // A coin flip picks which direction gets the lane's full car count; the other
                // direction gets one car 40 percent of the time, otherwise none.
                int random=UnityEngine.Random.Range(0, 2);

                if (random == 0)
                {
                    howManyCarsRight = verticleInfo.howManyCarOnLine;
                    random = UnityEngine.Random.Range(0, 100);
                    if (random < 40)
                        howManyCarsLeft = 1;
                }
                else
                {
                    howManyCarsLeft = verticleInfo.howManyCarOnLine;
                    random = UnityEngine.Random.Range(0,100);
                    if (random<40)
                        howManyCarsRight = 1;
                }
               
                // The random offset keeps the whole row inside the 20 unit road width; 2 cars 7
                // apart get an offset r from 0 to 6 and start at -10+r and -3+r.
                float randomX = UnityEngine.Random.Range(0,(rightSpawnPos*2-verticleInfo.minDistanceBetweenCars*howManyCarsRight));
                for (int j = 0; j < howManyCarsRight; j++)
                {
                    Car car = SpawnCar();

                    // Right-moving cars sit 0.375 below the lane centre and are laid out from the
                    // left edge; left-moving cars sit 0.375 above it and are laid out from the
                    // right edge.
                    car.StartEngine(new Vector3(leftSpawnPos + j * verticleInfo.minDistanceBetweenCars + randomX, 
                        0, 
                        v.position.z-.375f),
                        verticleInfo.minCarSpeed,1);
                }
                float randomX2 = UnityEngine.Random.Range(0, (rightSpawnPos*2 - verticleInfo.minDistanceBetweenCars * howManyCarsLeft));
                for (int j = 0; j < howManyCarsLeft; j++)
                {
                    Car car = SpawnCar();

                    car.StartEngine(new Vector3(rightSpawnPos - j * verticleInfo.minDistanceBetweenCars - randomX2,
                        0,
                        v.position.z + .375f),
                        verticleInfo.minCarSpeed,-1);
                }
            }
        }

        // The finish line goes 2 units past the last road lane, and its z is passed to MyCar.
        finishLine.position = new Vector3(0,.1f,lastZRoads+2);

        MyCar.instance.finishLine = finishLine.position.z;
    }
    Car SpawnCar()
    {
        // Higher levels widen the draw range beyond 65 so rarer types can appear. Levels 1 and 2
        // only give normal cars. Level 5 has a range of 80, giving 65 normal, 13 middle and 2
        // short cars out of 80. Long cars first appear at level 8 (range 95), and from level 9 on
        // the clamp keeps the range at 100.
        int chance = 65;
        if(LevelParameters.UserLevel>2)
        {
            chance+=(LevelParameters.UserLevel-2)*5;
        }
        chance = Mathf.Clamp(chance, 65, 100);
        int random = UnityEngine.Random.Range(0, chance);
        if (random < 65)
        {
            //Normal Car
            if (passiveCars.Count > 0)
            {
                // Pooled items are taken from the end of the list, so removing them does not shift
                // the other elements.
                Car c = passiveCars[passiveCars.Count - 1];
                passiveCars.RemoveAt(passiveCars.Count - 1);
                activeCars.Add(c);
                return c;
            }
            else
            {
                GameObject newCar = Instantiate(carPrefab);
                Car c = newCar.GetComponent<Car>();
                activeCars.Add(c);
                return c;
            }
        }
        else if (random < 78)
        {
            //Middle Car
            if (passiveCarsMiddle.Count > 0)
            {
                Car c = passiveCarsMiddle[passiveCarsMiddle.Count - 1];
                passiveCarsMiddle.RemoveAt(passiveCarsMiddle.Count - 1);
                activeCars.Add(c);
                return c;
            }
            else
            {
                GameObject newCar = Instantiate(carPrefabMiddle);
                Car c = newCar.GetComponent<Car>();
                activeCars.Add(c);
                return c;
            }
        }
        else if (random < 91)
        {
            //Short Car
            if (passiveCarsShort.Count > 0)
            {
                Car c = passiveCarsShort[passiveCarsShort.Count - 1];
                passiveCarsShort.RemoveAt(passiveCarsShort.Count - 1);
                activeCars.Add(c);
                return c;
            }
            else
            {
                GameObject newCar = Instantiate(carPrefabShort);
                Car c = newCar.GetComponent<Car>();
                activeCars.Add(c);
                return c;
            }
        }
        else
        {
            //Long Car
            if (passiveCarsLong.Count > 0)
            {
                Car c = passiveCarsLong[passiveCarsLong.Count - 1];
                passiveCarsLong.RemoveAt(passiveCarsLong.Count - 1);
                activeCars.Add(c);
                return c;
            }
            else
            {
                GameObject newCar = Instantiate(carPrefabLong);
                Car c = newCar.GetComponent<Car>();
                activeCars.Add(c);
                return c;
            }
        }

       
       
    }
    Transform SpawnRoad()
    {
        if (passiveRoads.Count > 0)
        {
            Transform c = passiveRoads[passiveRoads.Count - 1];
            passiveRoads.RemoveAt(passiveRoads.Count - 1);
            activeRoads.Add(c);
            return c;
        }
        else
        {
            GameObject newRoad = Instantiate(verticleRoadPrefab);

            activeRoads.Add(newRoad.transform);
            return newRoad.transform;
        }
    }

    public void ClearLevel()
    {
        // The i--, i++ pair leaves i at 0 on every pass, so each step moves the head of the list
        // and RemoveAt(0) shrinks the list until it is empty.
        for (int i=0;i< activeRoads.Count; i--, i++)
        {
            activeRoads[i].position = Vector3.one * -200;
            passiveRoads.Add(activeRoads[i]);
            activeRoads.RemoveAt(i);
        }
        for (int i = 0; i < activeCars.Count; i--, i++)
        {
            // With running false, MyUpdate leaves the car alone until StartEngine runs again.
            activeCars[i].running = false;
            activeCars[i].transform.position =Vector3.one * -100;

            // Each car goes back to the pool for its carType, which keeps each of SpawnCar's lists
            // holding only its own prefab.
            if (activeCars[i].carType == CarType.shortCar)
            {
                passiveCarsShort.Add(activeCars[i]);
            }
            else if (activeCars[i].carType == CarType.normalCar)
            {
                passiveCars.Add(activeCars[i]);
            }
            else if (activeCars[i].carType == CarType.middleCar)
            {
                passiveCarsMiddle.Add(activeCars[i]);
            }
            else if (activeCars[i].carType == CarType.longCar)
            {
                passiveCarsLong.Add(activeCars[i]);
            }

            activeCars.RemoveAt(i);
        }
        
    }
    public List<Car> GetNearCars(Vector3 crashPos)
    {
        //careful this can effect game performance
        List<Car> nearCars = new List<Car>();
        for (int i=0;i< activeCars.Count;i++)
        {
            float dist =Vector3.Distance(crashPos,activeCars[i].transform.position);
            if (dist < 5)
            {
                nearCars.Add(activeCars[i]);
            }
        }
        return nearCars;
    }
}
