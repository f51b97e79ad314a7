/*
 * Moves one decorative car along its lane in UI space and spins its two tyres. MapViewCarManager
 * calls InitCar right after adding the component, and Start applies that state, so InitCar must
 * run before Start. Each frame Update advances the car and, once it passes the far edge, asks the
 * manager to remove it.
 */
using UnityEngine;

public class MapViewCar : MonoBehaviour 
{
    /// <summary>
    /// Lane bounds in anchored units: cars run between minX and maxX, with the top lane at maxY and
    /// the bottom lane at minY.
    /// </summary>
    private float minX = -2400;
    private float maxX = 2400;
    private float minY = 602;
    private float maxY = 670;
    private bool moveRight;
    private bool isTop;

    private float curX;
    private float curY;
    private float speed;
    private float angle;

    private Transform parent;
    private MapViewCarManager manager;
    private Transform leftTyre;
    private Transform rightTyre;

    void Start()
    {
        transform.GetComponent<RectTransform>().anchoredPosition = new Vector3(curX, curY);
        transform.SetParent(parent);
        // Top cars, which drive right, are mirrored by a negative x scale.
        if(isTop)
            transform.localScale = new Vector3(-1, 1, 1);
        else
            transform.localScale = Vector3.one;
        leftTyre = transform.Find("LeftTyre");
        rightTyre = transform.Find("RightTyre");
    }

	void Update () 
    {
        if (moveRight)
        {
            curX += Time.deltaTime * speed;
            if(curX > maxX)
            {
                // RemoveCar destroys the GameObject, but Unity does that at the end of the frame,
                // so the position update below still runs.
                manager.RemoveCar(isTop, this);
            }
            transform.GetComponent<RectTransform>().anchoredPosition = new Vector3(curX, curY);
        }
        else
        {
            curX -= Time.deltaTime * speed;
            if (curX < minX)
            {
                manager.RemoveCar(isTop, this);
            }
            transform.GetComponent<RectTransform>().anchoredPosition = new Vector3(curX, curY);
        }
        // The tyre angle grows by the same speed value, so a car moving 100 units per second turns
        // its tyres 100 degrees per second.
        angle += Time.deltaTime * speed;
        SetTyreRotate(angle);
	}

    private void SetTyreRotate(float angle)
    {
        if (!isTop)
        {
            leftTyre.eulerAngles = new Vector3(0, 0, angle);
            rightTyre.eulerAngles = new Vector3(0, 0, angle);
        }
        else
        {
            // Top cars turn the other way, to match their mirrored scale.
            leftTyre.eulerAngles = new Vector3(0, 0, -angle);
            rightTyre.eulerAngles = new Vector3(0, 0, -angle);
        }
    }

    public void InitCar(MapViewCarManager manager, bool isTop, bool isRandomPosition, Transform parent)
    {
        this.isTop = isTop;
        this.manager = manager;
        this.parent = parent;

        if(isTop)
        {
            curY = maxY;
            if(isRandomPosition)
            {
                curX = UnityEngine.Random.Range(minX, maxX);
            }
            else
            {
                // Cars that are not placed at random start 0 to 499 units beyond the entry edge;
                // at speed 100, a top car starting at -2400 needs 48 seconds to reach 2400.
                curX = minX - UnityEngine.Random.Range(0, 500);
            }
            moveRight = true;
        }
        else
        {
            curY = minY;
            if (isRandomPosition)
            {
                curX = UnityEngine.Random.Range(minX, maxX);
            }
            else
            {
                curX = maxX + UnityEngine.Random.Range(0, 500);
            }
            moveRight = false;
        }
        // Integer Range excludes the maximum, so speed is 70 to 139.
        speed = UnityEngine.Random.Range(70, 140);
    }
}
