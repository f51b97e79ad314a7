/*
 * Spawns and removes MapViewCar instances on a top and a bottom lane. Start collects children
 * named Car* as templates, along with the Top and Bottom lane parents, then seeds each lane with
 * one to three cars at random positions. LateUpdate tries to add a car to each lane every five
 * seconds of real time, and cars call RemoveCar when they leave their lane.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapViewCarManager : MonoBehaviour 
{
    private List<GameObject> cars = new List<GameObject>();
    private List<MapViewCar> topCars = new List<MapViewCar>();
    private List<MapViewCar> bottomCars = new List<MapViewCar>();
    private Transform top;
    private Transform bottom;
    private float createTopCarTimer;
    private float createBottomCarTimer;

    void Start()
    {
        int count = transform.childCount;
        for (int i = 0; i < count; i++)
        {
            Transform child = transform.GetChild(i);
            if (child.name.StartsWith("Car"))
                cars.Add(child.gameObject);
            else if(child.name.Equals("Top"))
            {
                top = child;
            }
            else if(child.name.Equals("Bottom"))
            {
                bottom = child;
            }
        }
        // Integer Range excludes the maximum, so each lane starts with 1 to 3 cars.
        int max = UnityEngine.Random.Range(1, 4);
        for (int i = 0; i < max; i++)
        {
            MapViewCar car = CreateNewCar(true, true, top);
            topCars.Add(car);
        }
        createTopCarTimer = Time.realtimeSinceStartup;

        max = UnityEngine.Random.Range(1, 4);
        for (int i = 0; i < max; i++)
        {
            MapViewCar car = CreateNewCar(false, true, bottom);
            bottomCars.Add(car);
        }
        createBottomCarTimer = Time.realtimeSinceStartup;
    }

    void LateUpdate()
    {
        CreateTopCar();
        CreateBottomCar();
    }

    private MapViewCar CreateNewCar(bool isTop, bool isRandomPosition, Transform parent)
    {
        // Needs at least one Car template. The copy gets no parent here; MapViewCar.Start parents
        // it.
        GameObject go = Instantiate(cars[UnityEngine.Random.Range(0,cars.Count)]);
        MapViewCar car = go.AddComponent<MapViewCar>();
        car.InitCar(this, isTop, isRandomPosition, parent);
        return car;
    }

    private void CreateTopCar()
    {
        // Uses realtimeSinceStartup, so spawn timing ignores Time.timeScale, while car motion uses
        // deltaTime and does not.
        if(Time.realtimeSinceStartup - createTopCarTimer > 5)
        {
            // Range(0,100) gives 0 to 99, and the test passes for 31 to 99, a 69 percent chance,
            // but only while the lane holds fewer than three cars. The timer restarts either way.
            if(topCars.Count < 3 && UnityEngine.Random.Range(0,100) > 30)
            {
                topCars.Add(CreateNewCar(true, false, top));
            }
            createTopCarTimer = Time.realtimeSinceStartup;
        }
    }

    private void CreateBottomCar()
    {
        if(Time.realtimeSinceStartup - createBottomCarTimer > 5)
        {
            if(bottomCars.Count < 3 && UnityEngine.Random.Range(0,100) > 30)
            {
                bottomCars.Add(CreateNewCar(false, false, bottom));
            }
            createBottomCarTimer = Time.realtimeSinceStartup;
        }
    }

    public void RemoveCar(bool isTop, MapViewCar car)
    {
        Destroy(car.gameObject);
        if(isTop)
        {
            topCars.Remove(car);
            // This spawn attempt still obeys the five-second timer, so a removal usually adds no
            // car at once.
            CreateTopCar();
        }
        else
        {
            bottomCars.Remove(car);
            CreateBottomCar();
        }
    }
}
