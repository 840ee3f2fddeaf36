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

    public static LevelManager instance;
    void Start()
    {
        instance = this;
        CreateLevel();
    }

    void Update()
    {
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
        int counter = levelInfo.distance;
        int lengthCoreter = 0;
        bool roadType = true;
        while (lengthCoreter < counter)
        {
            if (roadType)
            {
                int line = LevelParameters.GetVerticleRoadSquence();
                for (int i=0;i<line;i++)
                {
                    VerticleRoadInfo v = new VerticleRoadInfo();
                    v.type = VerticleType.road;
                    v.howManyCarOnLine = LevelParameters.GetHowManyCarOnLine();
                    v.mindDistanceBetweenCars = LevelParameters.GetMindDistanceBetweenCars();
                    v.minCarSpeed = LevelParameters.GetMindCarSpeed()+UnityEngine.Random.Range(0,.05f);
                    levelInfo.verticlesRoads.Add(v);
                    lengthCoreter += 1;
                }
            }
            else
            {
                int line = LevelParameters.GetVerticleEmtySquence();
                if(line!=0)
                {
                    for (int i = 0; i < line; i++)
                    {
                        VerticleRoadInfo v = new VerticleRoadInfo();
                        v.type = VerticleType.bg;
                        levelInfo.verticlesRoads.Add(v);
                        lengthCoreter += 1;
                    }
                }
            }
            roadType = !roadType;
        }
        return levelInfo;
    }
    public void CreateLevel()
    {
        Level level = new Level();
        level = GetLevelInfo();
        float lastZRoads = 0;
        for (int i=0;i< level.verticlesRoads.Count;i++)
        {
            if (level.verticlesRoads[i].type == VerticleType.road)
            {
                Transform v = SpawnRoad();
                v.position = new Vector3(0,0,9+i*1.5f);
                lastZRoads = v.position.z;
                VerticleRoadInfo verticleInfo = level.verticlesRoads[i];

                int howmanyCardRight = 0;
                int howmanyCardLeft = 0;
                int rash=UnityEngine.Random.Range(0, 2);

                if (rash == 0)
                {
                    howmanyCardRight = verticleInfo.howManyCarOnLine;
                    rash = UnityEngine.Random.Range(0, 100);
                    if (rash < 40)
                        howmanyCardLeft = 1;
                }
                else
                {
                    howmanyCardLeft = verticleInfo.howManyCarOnLine;
                    rash = UnityEngine.Random.Range(0,100);
                    if (rash<40)
                        howmanyCardRight = 1;
                }
               
                float rastgeleX = UnityEngine.Random.Range(0,(rightSpawnPos*2-verticleInfo.mindDistanceBetweenCars*howmanyCardRight));
                for (int j = 0; j < howmanyCardRight; j++)
                {
                    Car car = SpawnCar();

                    car.StartEngine(new Vector3(leftSpawnPos + j * verticleInfo.mindDistanceBetweenCars + rastgeleX, 
                        0, 
                        v.position.z-.375f),
                        verticleInfo.minCarSpeed,1);
                }
                float rastgeleX2 = UnityEngine.Random.Range(0, (rightSpawnPos*2 - verticleInfo.mindDistanceBetweenCars * howmanyCardLeft));
                for (int j = 0; j < howmanyCardLeft; j++)
                {
                    Car car = SpawnCar();

                    car.StartEngine(new Vector3(rightSpawnPos - j * verticleInfo.mindDistanceBetweenCars - rastgeleX2,
                        0,
                        v.position.z + .375f),
                        verticleInfo.minCarSpeed,-1);
                }
            }
        }

        finishLine.position = new Vector3(0,.1f,lastZRoads+2);

        MyCar.instance.finishLine = finishLine.position.z;
    }
    Car SpawnCar()
    {
        int chance = 65;
        if(LevelParameters.UserLevel>2)
        {
            chance+=(LevelParameters.UserLevel-2)*5;
        }
        chance = Mathf.Clamp(chance, 65, 100);
        int rash = UnityEngine.Random.Range(0, chance);
        if (rash < 65)
        {
            //Normal Car
            if (passiveCars.Count > 0)
            {
                Car c = passiveCars[passiveCars.Count - 1];
                passiveCars.RemoveAt(passiveCars.Count - 1);
                activeCars.Add(c);
                return c;
            }
            else
            {
                GameObject newBall = Instantiate(carPrefab);
                Car c = newBall.GetComponent<Car>();
                activeCars.Add(c);
                return c;
            }
        }
        else if (rash < 78)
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
                GameObject newBall = Instantiate(carPrefabMiddle);
                Car c = newBall.GetComponent<Car>();
                activeCars.Add(c);
                return c;
            }
        }
        else if (rash < 91)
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
                GameObject newBall = Instantiate(carPrefabShort);
                Car c = newBall.GetComponent<Car>();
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
                GameObject newBall = Instantiate(carPrefabLong);
                Car c = newBall.GetComponent<Car>();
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
            GameObject newBall = Instantiate(verticleRoadPrefab);

            activeRoads.Add(newBall.transform);
            return newBall.transform;
        }
    }

    public void ClearLevel()
    {
        for (int i=0;i< activeRoads.Count; i--, i++)
        {
            activeRoads[i].position = Vector3.one * -200;
            passiveRoads.Add(activeRoads[i]);
            activeRoads.RemoveAt(i);
        }
        for (int i = 0; i < activeCars.Count; i--, i++)
        {
            activeCars[i].running = false;
            activeCars[i].transform.position =Vector3.one * -100;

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
