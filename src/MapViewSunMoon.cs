/*
 * Animates the sun or moon icon: an optional Eye child blinks every 3 to 4 seconds and an optional
 * Light child keeps turning.
 */
using UnityEngine;

public class MapViewSunMoon : MonoBehaviour
{

    private Transform eye;
    private float blinkTimer;
    private bool isBlink;

    private Transform light;
    private float angle;

    // Use this for initialization
    void Start()
    {
        eye = transform.Find("Eye");
        // Integer Range yields a wait of 3 or 4 seconds before the next blink.
        blinkTimer = Random.Range(3, 5);
        light = transform.Find("Light");
    }

    // Update is called once per frame
    void Update()
    {
        if (eye != null && isBlink)
        {
            // A blink runs at 5x speed: the eye squashes to 0.1 height over about 0.1 s, reopens
            // over another 0.1 s, and a new wait is chosen.
            blinkTimer += Time.deltaTime * 5;
            if (blinkTimer <= 0.5f)
            {
                eye.localScale = new Vector3(1f, 1f - blinkTimer / 0.5f * 0.9f, 1f);
            }
            else if (blinkTimer <= 1f)
            {
                eye.localScale = new Vector3(1f, 0.1f + (blinkTimer - 0.5f) / 0.5f * 0.9f, 1f);
            }
            else
            {
                eye.localScale = new Vector3(1f, 1f, 1f);
                isBlink = false;
                blinkTimer = Random.Range(3, 5);
            }
        }
        else
        {
            blinkTimer -= Time.deltaTime;

            if (blinkTimer <= 0)
            {
                isBlink = true;
            }
        }

        if(light != null)
        {
            // Turns the light by 10 degrees per second, clockwise.
            angle -= Time.deltaTime * 10;
            light.eulerAngles = new Vector3(0f, 0f, angle);
        }
    }
}
