/*
 * Sways a character's hands in a one-second cycle and makes its eye blink the same way MapViewCat
 * does.
 */
using System;
using UnityEngine;

public class MapViewCharacter : MonoBehaviour
{
    private Transform eye;
    private Transform leftHand;
    private Transform rightHand;
    float animTimer;
    bool isBlink;
    float blinkTimer;

    private void Awake()
    {
        leftHand = transform.Find("LeftHand");
        rightHand = transform.Find("RightHand");
        eye = transform.Find("Eye");
    }

    private void Update()
    {
        animTimer += Time.deltaTime;
        if (animTimer >= 1)
        {
            // Subtracting 1 rather than resetting to 0 keeps the leftover time, so the cycle does
            // not drift.
            animTimer--;
        }
        // Angles ramp up over the first half-second and back down over the second. At 0 the left
        // hand is at -2 and the right at -9, and at 0.5 they reach 2 and 9.
        if (animTimer <= 0.5f)
        {
            leftHand.localEulerAngles = new Vector3(0, 0, animTimer / 0.5f * 4 - 2);
            rightHand.localEulerAngles = new Vector3(0, 0, animTimer / 0.5f * 18 - 9);
        }
        else 
        {
            leftHand.localEulerAngles = new Vector3(0, 0, (1 - animTimer) / 0.5f * 4 - 2);
            rightHand.localEulerAngles = new Vector3(0, 0, (1 - animTimer) / 0.5f * 18 - 9);
        }
        if (isBlink && eye != null)
        {
            blinkTimer += Time.deltaTime * 5;
            if(blinkTimer <= 0.5f)
            {
                eye.localScale = new Vector3(1, 1 - blinkTimer / 0.5f * 0.9f, 1);
            }
            else if(blinkTimer <= 1f)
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
            // blinkTimer starts at 0 with no first wait, so the first blink begins on the first
            // frame.
            if(blinkTimer <= 0 )
            {
                isBlink = true;
            }
        }
    }
}
