/*
 * Runs one pooled traffic car. StartEngine resets its skin, heading, speed and position, MyUpdate
 * slides it along x and wraps it across the road, and GiveCrashForce hands it to physics after a
 * hit and then parks it off screen. Outside a crash the rigidbody stays kinematic and only the
 * transform moves.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Car : MonoBehaviour {
    public CarType carType;
    public Vector3 rightForward;
    public Vector3 leftForward;
    public bool running;
    public float speed;
    private Transform _transform;
    public Rigidbody _rigid;
    public List<GameObject> skins;
    /// <summary>
    /// StartEngine sets this from carType; a type it does not list keeps the previous value.
    /// </summary>
    public float speedMultilier = 1;
    void Awake()
    {
        _transform = transform;
        _rigid = GetComponent<Rigidbody>();
    }
	void Start () {
	}
    

    public void StartEngine(Vector3 pos,float _speed,int direction)
    {

        // In the tutorial, a car placed within 2 units of the centre is parked instead of started.
        if (LevelParameters.OnTutorial&&Mathf.Abs(pos.x) < 2)
        {
            Stop();
            return;
        }


        // The skin follows the level, and half the time moves on to the next skin, wrapping at the
        // end; with 4 skins at level 6 this gives 2 or 3.
        int id = LevelParameters.UserLevel % skins.Count;
        int random=UnityEngine.Random.Range(0, 2);
        if(random==1)
        {
            id += 1;
            if (id >= skins.Count)
                id = 0;
        }

        for (int i=0;i<skins.Count;i++)
        {
            if(i==id)
            {
                skins[i].SetActive(true);
            }
            else
            {
                skins[i].SetActive(false);
            }
        }

        if (direction > 0)
        {
            _transform.eulerAngles= rightForward;
            speed = Mathf.Abs(_speed);
        }
        else
        {
            _transform.eulerAngles = leftForward;
            speed = Mathf.Abs(_speed)*-1;
        }

        if (carType == CarType.shortCar)
        {
            speedMultilier = 1.45f;
        }
        else if (carType == CarType.normalCar)
        {
            speedMultilier = 1f;
        }
        else if (carType == CarType.middleCar)
        {
            speedMultilier = .8f;
        }
        else if (carType == CarType.longCar)
        {
            speedMultilier = .65f;
        }

        _transform.position = pos;
        _rigid.isKinematic = true;
        running = true;
    }
    public void MyUpdate()
    {
        if (!running || MyCar.gameState == GameState.onGameOver)
            return;

        _transform.position += new Vector3(speed* Time.deltaTime * speedMultilier, 0, 0);

        if (speed > 0)
        {
            // Wrapping moves the car by 20 units, so a right-moving car at x 10.3 reappears at
            // -9.7 and the gaps between cars in the lane are kept.
            if (_transform.position.x > LevelManager.rightSpawnPos)
            {
                _transform.position -= new Vector3(LevelManager.rightSpawnPos * 2,0,0);
            }
        }
        else
        {
            if (_transform.position.x < LevelManager.leftSpawnPos)
            {
                _transform.position += new Vector3(LevelManager.rightSpawnPos * 2,0,0);
            }
        }
    }

    public IEnumerator GiveCrashForce(Vector3 crashPoint,float waitTime)
    {
        yield return new WaitForSeconds(waitTime);


        Vector3 dir = (_transform.position - crashPoint).normalized;

        float force = 75;

        // The push points away from the crash, is lifted by 5 on y with z stretched sixfold, and
        // is multiplied by 75.
        _rigid.isKinematic = false;
 
        _rigid.AddForce(new Vector3(dir.x,5,dir.z*6)*force);
        _rigid.AddTorque(dir * 100);

        running = false;
        
        // Two seconds later Stop makes the body kinematic again and parks it at (-25, -25, -25).
        Invoke("Stop",2);
    }

    void Stop()
    {
        _rigid.isKinematic = true;

        _transform.position =  Vector3.one*-25;
    }
}
