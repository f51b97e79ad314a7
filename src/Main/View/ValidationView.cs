/*
 * Runs an age check in which the user types a birth year on a number pad. An age from 14 to 120
 * plays a shake on the icon and then, depending on validationType, either starts a purchase or
 * restores purchases before closing. Digit buttons fill the Year text slots in order, X erases the
 * last one, and the fourth entry triggers ValidateAge. A failed check or the close button closes
 * the view through clr.OCValidationView(false, false).
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

using Game.Core;
using Game.Const;
using Game.Manager;
using BasicScript.Component;
using Game.Main.Controller;

namespace Game.Main.View
{
    public class ValidationView : BaseView
    {
        private SceneController clr;

        private Text[] numTxts;
        /// <summary>
        /// Read only after a successful check: 1 starts a purchase, 2 restores purchases, and any
        /// other value only closes.
        /// </summary>
        public int validationType;
        /// <summary>
        /// Counts entries and can go past the number of Year slots, which is why each slot write is
        /// bounds-checked.
        /// </summary>
        public int curNumIndex;

        public ValidationView(SceneController clr) : base("prefabs/ui/scene/validationview", Singleton<UIManager>.Instance.uiLayer)
        {
            this.viewName = "ValidationView";
            this.clr = clr;
        }

        protected override void OnLoaded()
        {
            Text txtVerify = this.GetChild("TxtVerify").GetComponent<Text>();
            txtVerify.text = TextConst.VERIFY;

            Text txtTips = this.GetChild("TxtTips").GetComponent<Text>();
            txtTips.text = TextConst.TIPS;

            GameObject btnCloseObj = this.GetChild("BtnClose").gameObject;
            ButtonObject btnCloseScript = btnCloseObj.AddComponent<ButtonObject>();
            // The close button zooms in on pointer down and back out on exit or release, and only
            // a full click closes the view.
            btnCloseScript.InitParams(1.25f, 1.25f, 1f, 1f);
            UIEventSystem.Get(btnCloseObj).AddEventListener(UnityEngine.EventSystems.EventTriggerType.PointerDown, (evt) =>
                {
                    Singleton<AudioManager>.Instance.PlaySound("sound_btn_start");
                    btnCloseScript.ZoomIn();
                });
            UIEventSystem.Get(btnCloseObj).AddEventListener(UnityEngine.EventSystems.EventTriggerType.PointerExit, (evt) => { btnCloseScript.ZoomOut(); });
            UIEventSystem.Get(btnCloseObj).AddEventListener(UnityEngine.EventSystems.EventTriggerType.PointerUp, (evt) => { btnCloseScript.ZoomOut(); });
            UIEventSystem.Get(btnCloseObj).AddEventListener(UnityEngine.EventSystems.EventTriggerType.PointerClick, (evt) =>
                {
                    this.clr.OCValidationView(false, false);
                });

            Transform yearTrans = this.GetChild("Year");
            int texLength = yearTrans.childCount;
            this.numTxts = new Text[texLength];
            for (int i = 0; i < texLength; i++)
            {
                this.numTxts[i] = yearTrans.GetChild(i).GetComponent<Text>();
                // Slots start empty so that GetYear joins only the digits that were typed.
                this.numTxts[i].text = string.Empty;
            }

            Transform numTrans = this.GetChild("Nums");
            int numLength = numTrans.childCount;
            for (int i = 0; i < numLength; i++)
            {
                GameObject num = numTrans.GetChild(i).gameObject;
                // num is declared inside the loop, so each listener keeps its own button. The
                // button's name is the value it enters: X deletes, and any other name is written
                // as text into the next slot.
                UIEventSystem.Get(num).AddEventListener(UnityEngine.EventSystems.EventTriggerType.PointerClick, (evt) =>
                    {
                        Singleton<AudioManager>.Instance.PlaySound("sound_btn_start");
                        if (num.name.Equals("X"))
                        {
                            if (this.curNumIndex > 0)
                            {
                                this.curNumIndex--;
                                if (this.curNumIndex < this.numTxts.Length)
                                {
                                    this.numTxts[this.curNumIndex].text = string.Empty;
                                }
                            }
                        }
                        else
                        {
                            if (this.curNumIndex < this.numTxts.Length)
                            {
                                this.numTxts[this.curNumIndex].text = num.name;
                            }
                            this.curNumIndex++;

                            // The fourth entry calls ValidateAge, and every later entry calls it
                            // again.
                            if (this.curNumIndex >= 4)
                            {
                                ValidateAge(this.GetYear());
                            }
                        }
                    });
            }
        }

        private int GetYear()
        {
            string year = string.Empty;
            for (int i = 0; i < this.numTxts.Length; i++)
            {
                year += this.numTxts[i].text;
            }
            // Parses the joined slot texts, so all slots must hold digits for the parse to
            // succeed.
            return int.Parse(year);
        }

        private void ValidateAge(int year)
        {
            // The Mask child is shown before the result plays.
            this.GetChild("Mask").gameObject.SetActive(true);

            int currYear = DateTime.Now.Year;
            int userAge = currYear - year;
            // Age is the current calendar year minus the typed year, ignoring month and day: 13
            // fails, 14 passes, 120 passes and 121 fails.
            if (userAge > 13 && userAge < 121)
            {
                Client.Instance.StartCoroutine(this.PlayValidateResultAnim(true));
            }
            else
            {
                Client.Instance.StartCoroutine(this.PlayValidateResultAnim(false));
            }
        }

        private IEnumerator PlayValidateResultAnim(bool val)
        {
            if (val)
            {
                RectTransform icon = this.GetChild("Icon") as RectTransform;

                float animTime = 0;
                float duration = 0;
                float length = 10;
                int halfT = 0;
                Vector2 iconOriginalPos = icon.anchoredPosition;

                // animTime rises 5 per second, so the shake lasts 0.8 seconds. Within each unit
                // the icon moves out 10 units and back; even units go right and odd units go left.
                // For example, animTime 0.25 puts it 5 units right and 1.25 puts it 5 units left.
                while (animTime < 4)
                {
                    animTime += Time.deltaTime * 5;
                    halfT = (int)animTime % 2;
                    duration = animTime % 1;
                    if (halfT % 2 == 0)
                    {
                        if (duration <= 0.5f)
                        {
                            icon.anchoredPosition = new Vector2(iconOriginalPos.x + length * (duration / 0.5f), iconOriginalPos.y);
                        }
                        else if (duration <= 1)
                        {
                            icon.anchoredPosition = new Vector2(iconOriginalPos.x + length * ((1 - duration) / 0.5f), iconOriginalPos.y);
                        }
                    }
                    else
                    {
                        if (duration <= 0.5f)
                        {
                            icon.anchoredPosition = new Vector2(iconOriginalPos.x - length * (duration / 0.5f), iconOriginalPos.y);
                        }
                        else if (duration <= 1)
                        {
                            icon.anchoredPosition = new Vector2(iconOriginalPos.x - length * ((1 - duration) / 0.5f), iconOriginalPos.y);
                        }
                    }

                    yield return new WaitForEndOfFrame();
                }

                // After a 0.4 second pause the purchase action selected by validationType runs,
                // then the view closes.
                yield return new WaitForSeconds(0.4f);

                if (this.validationType == 1)
                {
                    Singleton<PurchasingManager>.Instance.InitiatePurchase("com.obrinix.mytown.1");
                }
                else if (this.validationType == 2)
                {
                    Singleton<PurchasingManager>.Instance.RestorePurchases();
                }

                this.clr.OCValidationView(false, false);
            }
            else
            {
                // A failed check closes the view at once without the shake.
                this.clr.OCValidationView(false, false);
            }
        }
    }
}
