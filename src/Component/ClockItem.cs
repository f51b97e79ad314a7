/*
 * Turns the hour and minute hands of a clock to the local time on init and then once every 60
 * seconds.
 */
using Game.Main.Model;
using System;
using UnityEngine;

namespace Game.Component
{
    public class ClockItem : BaseItem
    {
        private float timer;
        private Transform hour, minute;

        public override void Init(ItemArchiveData data)
        {
            base.Init(data);
            hour = model.Find("Hour");
            minute = model.Find("Minute");
            UpdateTime(System.DateTime.Now.Hour % 12, System.DateTime.Now.Minute);
        }

        protected override void LateUpdate()
        {
            timer += Time.deltaTime;
            if (timer >= 60)
            {
                timer = 0;
                UpdateTime(System.DateTime.Now.Hour % 12, System.DateTime.Now.Minute);
            }
        }

        void UpdateTime(float hourVal, float minuteVal)
        {
            minuteVal /= 60;
            // Example: 3:30 gives minuteVal 0.5 and hourVal 3.5/12, so the minute hand goes to
            // -180 degrees and the hour hand to -105; a negative z turns them clockwise.
            hourVal = (hourVal + minuteVal) / 12;
            hour.localEulerAngles = new Vector3(0, 0, -360 * hourVal);
            minute.localEulerAngles = new Vector3(0, 0, -360 * minuteVal);
        }
    }
}
