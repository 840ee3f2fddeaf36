/*
 * The four length categories a car can be given.
 */
using UnityEngine;

public enum CarType
{
    shortCar,
    normalCar,
    middleCar,
    longCar
}
