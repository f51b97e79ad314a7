/*
 * Drifts a UI cloud leftward across a band, re-entering at the right edge with a new height and
 * speed each time it passes the left bound.
 */
using UnityEngine;

public class MapViewClound : MonoBehaviour
{

    private float curX;
    private float curY;
    private float speed;

    private float minX = -2400f;
    private float maxX = 2400f;
    private float minY = 1280f;
    private float maxY = 1500f;

    // Use this for initialization
    void Start()
    {
        RandomParams();
        // Overrides the right-edge start that RandomParams set, so clouds begin scattered across
        // the width.
        curX = Random.Range(minX, maxX);

        GetComponent<RectTransform>().anchoredPosition = new Vector3(curX , curY);
    }

    void RandomParams()
    {
        curY = Random.Range(minY, maxY);
        curX = maxX;

        // Integer Range gives a whole-number speed from 20 to 39 units per second.
        speed = Random.Range(20, 40);
    }

    // Update is called once per frame
    void Update()
    {
        curX -= Time.deltaTime * speed;
        if (curX < minX)
        {
            RandomParams();
        }
        GetComponent<RectTransform>().anchoredPosition = new Vector3(curX, curY);
    }
}
