/*
 * Builds a purchase screen whose buttons send their actions to the scene controller passed in.
 * When the prefab loads, the close button gets press-and-release zoom feedback and asks the
 * controller to close this view. If save data reports an unlock, the purchase block is greyed out
 * and disabled. Otherwise, pressing purchase plays a sound and opens a validation view. The
 * restore button opens that same validation view with a different mode number.
 */
using Game.Const;
using Game.Core;
using Game.Main.Controller;
using Game.Manager;
using BasicScript.Component;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Game.Main.View
{
    public class PurchaseView : BaseView
    {
        /// <summary>
        /// The controller that opens and closes this view and the validation view; it is set once
        /// in the constructor.
        /// </summary>
        private SceneController clr;
        private const int STEP_NUM = 9;

        public PurchaseView(SceneController clr) : base("prefabs/ui/scene/purchaseview", Singleton<UIManager>.Instance.uiLayer)
        {
            viewName = "PurchaseView";
            this.clr = clr;
            this.isHideScene = true;
        }

        protected override void OnLoaded()
        {
            //btn close
            var btnClose = GetChild("BtnClose").gameObject;
            var btnCloseScript = btnClose.AddComponent<ButtonObject>();
            btnCloseScript.InitParams(1.25f, 1.25f, 1f, 1f);
            UIEventSystem.Get(btnClose).AddEventListener(EventTriggerType.PointerDown, evt =>
            {
                Singleton<AudioManager>.Instance.PlaySound("sound_btn_start", 0);
                // Zooms in on press and zooms out on either exit or release, so the button returns
                // to size even if the pointer leaves before it is released.
                btnCloseScript.ZoomIn();
            });
            UIEventSystem.Get(btnClose).AddEventListener(EventTriggerType.PointerExit, evt =>
            {
                btnCloseScript.ZoomOut();
            });
            UIEventSystem.Get(btnClose).AddEventListener(EventTriggerType.PointerUp, evt =>
            {
                btnCloseScript.ZoomOut();
            });
            UIEventSystem.Get(btnClose).AddEventListener(EventTriggerType.PointerClick, evt =>
            {
                // Closing passes false for both flags, while purchase and restore pass true, true
                // and a mode number.
                clr.OCPurchaseView(false, false);
            });

            //block1
            var block = GetChild("Block1");
            var btnPurchase = block.Find("BtnPurchase").gameObject;
            if (Singleton<SaveManager>.Instance.IsUnlock)
            {
                // When already unlocked, the grey shader materials mark the offer as owned and
                // removing the Button component stops it acting as a button. No listeners are
                // attached in this branch.
                block.Find("Image").GetComponent<Image>().material = new Material(Shader.Find("Custom/UIGrey"));
                btnPurchase.GetComponent<Image>().material = new Material(Shader.Find("Custom/UIGrey"));
                Object.Destroy(btnPurchase.GetComponent<Button>());
            }
            else
            {
                UIEventSystem.Get(btnPurchase).AddEventListener(EventTriggerType.PointerDown, OnBtnPurchaseDown);
                UIEventSystem.Get(btnPurchase).AddEventListener(EventTriggerType.PointerClick, OnBtnPurchaseClick);
            }
            // Shows "BUY" when the manager's price string is null or empty, and the price string
            // itself otherwise.
            if (string.IsNullOrEmpty(Singleton<PurchasingManager>.Instance.unlockAllPrice))
            {
                btnPurchase.transform.Find("Text").GetComponent<Text>().text = "BUY";
            }
            else
            {
                btnPurchase.transform.Find("Text").GetComponent<Text>().text = Singleton<PurchasingManager>.Instance.unlockAllPrice;
            }
            var title = block.Find("TxtTitle");
            title.GetComponent<Text>().text = TextConst.TITLE;
            var desc = block.Find("TxtDescription");
            desc.GetComponent<Text>().text = TextConst.DESCRIPTION;
            //btnRestore
            var btnRestore = GetChild("BtnRestore").gameObject;
            UIEventSystem.Get(btnRestore).AddEventListener(EventTriggerType.PointerDown, OnBtnRestoreDown);
            UIEventSystem.Get(btnRestore).AddEventListener(EventTriggerType.PointerClick, OnBtnRestoreClick);
            var txtRestore = btnRestore.transform.Find("Text").GetComponent<Text>();
            //塞入文字
            txtRestore.text = TextConst.RESTORE;
        }

        private void OnBtnPurchaseDown(BaseEventData evt)
        {
            Singleton<AudioManager>.Instance.PlaySound("sound_btn_start", 0);
        }

        private void OnBtnPurchaseClick(BaseEventData evt)
        {
            // Mode 1 means purchase; the restore click sends 2 to the same validation view.
            clr.OCValidationView(true, true, 1);
        }

        private void OnBtnRestoreDown(BaseEventData evt)
        {
            Singleton<AudioManager>.Instance.PlaySound("sound_btn_start", 0);
        }

        private void OnBtnRestoreClick(BaseEventData evt)
        {
            clr.OCValidationView(true, true, 2);
        }
    }
}
