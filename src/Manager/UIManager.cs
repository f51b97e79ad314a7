using UnityEngine;
using DG.Tweening;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Game.Core;
using Game.Main.Model;
using Game.Main.View;
using System.Collections.Generic;

namespace Game.Manager
{
	/// <summary>
	/// Holds scene UI references and a list of registered views, raycasts screen points against the
	/// canvas, and toggles the scene camera through CameraManager. The constructor looks up
	/// "Canvas", its "UICamera" and "UILayer" children and the "EventSystem" by name, so these
	/// objects must exist when the singleton is first created. Opening or closing a view calls
	/// CheckIsHideScene, which hides the scene while any scene-hiding view is open.
	/// </summary>
	public class UIManager : Singleton<UIManager> 
	{
		public Transform canvas;
		public Transform uiLayer;
		public Camera uiCamera;
		public Camera camera;

		private List<BaseView> views = new List<BaseView> ();


		private PointerEventData eventData;
		private List<RaycastResult> resultList;
		public EventSystem evtSystem;
		public GraphicRaycaster graphicRaycaster;

		public UIManager ()
		{
			if (canvas != null)
				return;
			canvas = GameObject.Find ("Canvas").transform;
			canvas.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (-20, 5);
			uiCamera = canvas.Find ("UICamera").GetComponent<Camera> ();
			uiLayer = canvas.Find ("UILayer");

			graphicRaycaster = canvas.GetComponent<GraphicRaycaster> ();

			evtSystem = GameObject.Find ("EventSystem").GetComponent<EventSystem> ();
		}

		public void AddView (BaseView view) 
		{
			if (view == null)
				return;
			// Removing first keeps each view once and moves a re-added view to the end of the
			// list.
			if (views.Contains (view))
				views.Remove (view);
			
			views.Add (view);

			OpenView (view);
		}

		public void RemoveView (BaseView view) 
		{
			if (view == null || !views.Contains (view))
				return;
			views.Remove (view);
		}

		public Vector2 SceneToUIPoint (Vector3 point) 
		{
			Vector2 localPoint = Vector2.one;
			RectTransformUtility.ScreenPointToLocalPointInRectangle (canvas as RectTransform, point, uiCamera, out localPoint);
			return localPoint;
		}

		public bool IsPointerOverUI (Vector3 pos)
		{
			resultList = GetRaycastObjects (pos);

			return resultList.Count > 0;
		}

		/// <summary>
		/// Only the canvas's GraphicRaycaster is queried, so only UI graphics count as hits, not 3D
		/// colliders.
		/// </summary>
		public List<RaycastResult> GetRaycastObjects (Vector3 pos) 
		{
			eventData = new PointerEventData (evtSystem);
			eventData.pressPosition = pos;
			eventData.position = pos;

			// A new list replaces the shared field on each call, so earlier results returned to
			// callers are not overwritten.
			resultList = new List<RaycastResult> ();
			graphicRaycaster.Raycast (eventData, resultList);

			return resultList;
		}

		public void OpenView (BaseView view) 
		{
			CheckIsHideScene ();
		}

		public void CloseView (BaseView view) 
		{
			CheckIsHideScene ();
		}

		public void CheckIsHideScene() 
		{
			for (int i = 0; i < views.Count; i++) 
			{
				if (views[i].isHideScene && views[i].IsOpen) 
				{
					// A single open view with isHideScene set is enough to hide the scene; the
					// loop stops at the first one.
					HideSceneAndMainView (true);
					return;
				}
			}
			HideSceneAndMainView(false);
		}

		private void HideSceneAndMainView( bool val )
		{
			if (val) 
			{
				// A far value of 0.1 hides the scene; 0 restores the normal view.
				Singleton<CameraManager>.Instance.SetCameraFar (0.1f);
			}
			else 
			{
				Singleton<CameraManager>.Instance.SetCameraFar (0.0f);
			}
		}
	}
}
