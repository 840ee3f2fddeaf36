/*
 * When this trigger meets a collider tagged CarVert, the parent Car copies that car's speed and
 * speed multiplier, but only while both cars are running.
 */
using UnityEngine;

public class NoCrash : MonoBehaviour
{
    Car parentCar;
    // Start is called before the first frame update
    void Start()
    {
        parentCar = transform.parent.GetComponent<Car>();
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "CarVert")
        {

            if (other.transform.GetComponent<Car>().running == false)
                return;

            if (parentCar.running == false)
                return;

            parentCar.speed = other.transform.GetComponent<Car>().speed;
            parentCar.speedMultilier = other.transform.GetComponent<Car>().speedMultilier;
        }
    }
}
