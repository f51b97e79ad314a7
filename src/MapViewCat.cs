/*
 * Makes the cat's Eye child blink at random intervals by squashing its vertical scale.
 */
using System;
using UnityEngine;

public class MapViewCat : MonoBehaviour
{
    private Transform eye;
    private float blinkTimer;
    private bool isBlink;

    void Start()
    {
        eye = transform.Find("Eye");
        // Integer Range, so the first wait is 3 or 4 seconds.
        blinkTimer = UnityEngine.Random.Range(3, 5);
    }

    void Update()
    {
        if (isBlink && eye != null)
        {
            // The blink timer runs five times faster, so closing and reopening takes about 0.2
            // seconds: the scale falls from 1 to 0.1 by 0.5, then rises back by 1.
            blinkTimer += Time.deltaTime * 5;
            if (blinkTimer <= 0.5f)
            {
                eye.localScale = new Vector3(1, 1 - blinkTimer / 0.5f * 0.9f, 1);
            }
            else if (blinkTimer <= 1f)
            {
                eye.localScale = new Vector3(1, 0.1f + (blinkTimer - 0.5f) / 0.5f * 0.9f, 1);
            }
            else
            {
                eye.localScale = new Vector3(1, 1, 1);
                isBlink = false;
                blinkTimer = UnityEngine.Random.Range(3, 5);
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
    }
}
