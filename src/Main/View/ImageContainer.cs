/*
 * Loads a sprite asynchronously and shows it in a UI Image, either on an existing transform or on
 * a GameObject it creates under parent. The Image is hidden until the load finishes. SetImage and
 * Init start a load, with Init dropping any load still pending. OnLoadComplete picks the sprite,
 * applies the stored color and then runs completeAction.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Game.Core;
using Game.Const;
using Game.Core.Loader;
using Game.Main;
using Game.Main.Event;
using BasicScript.Component;

namespace Game.Main.View
{
    public class ImageContainer
    {
        public string path;
        public string resourceName;
        public string spriteName;
        public Transform transform;
        public Transform parent;
        public Image image;
        int layer = LayerConst.UI;
        Color color = Color.white;
        SpriteLoader loader;
        /// <summary>
        /// Called after every finished load, and also at once when SetImage is asked for the image
        /// already set.
        /// </summary>
        public Action completeAction;

        /// <summary>
        /// The Image is disabled at construction so nothing shows until a sprite arrives.
        /// </summary>
        public ImageContainer(Transform transform = null)
        {
            this.transform = transform;
            if (transform != null)
                image = transform.gameObject.GetComponent<Image>();
            if (image != null)
                image.enabled = false;
        }
        public ImageContainer(string path, string resourceName, Transform transform = null, string spriteName = "", int layer = LayerConst.UI)
        {
            this.path = path;
            this.resourceName = resourceName;
            this.transform = transform;
            if (transform != null)
                image = transform.gameObject.GetComponent<Image>();
            if (image != null)
                image.enabled = false;
            this.spriteName = spriteName;
            this.layer = layer;
        }

        public void Init()
        {
            if(loader != null)
            {
                // Destroying a pending loader first means only the latest request can reach
                // OnLoadComplete.
                loader.Destroy(false);
                loader = null;
            }

            // An empty path means no image: nothing is loaded and completeAction is not called.
            if (path.Equals(string.Empty))
                return;

            loader = new SpriteLoader(path, resourceName);
            loader.Bind(LoadEvent.LOAD_COMPLETE, OnLoadComplete);
            loader.Load();
        }

        public void SetColor(Color color)
        {
            this.color = color;
            if(image != null)
                image.color = color;
        }

        public void SetMaterial(Material mat)
        {
            if (image != null)
                image.material = mat;
        }

        public void SetImage(string path, string resourceName, string spriteName = "", int layer = LayerConst.UI)
        {
            // Same path, resource and sprite name skips the reload but still reports completion,
            // so callers can rely on completeAction either way.
            if(this.path == path &&
                this.resourceName == resourceName &&
                this.spriteName == spriteName)
            {
                if(completeAction != null)
                    completeAction();
                return;
            }
            this.path = path;
            this.resourceName = resourceName;
            this.spriteName = spriteName;
            this.layer = layer;
            if (image != null)
                image.color = new Color(1f, 1f, 1f, 0f);
            Init();
        }

        void OnLoadComplete(BaseEvent evt)
        {
            if(transform == null)
            {
                // With no target transform a new GameObject is built, named after the resource,
                // put on the stored layer and parented without keeping world position.
                transform = new GameObject().transform;
                transform.name = resourceName;
                transform.gameObject.layer = layer;
                transform.SetParent(parent, false);
                image = transform.gameObject.AddComponent<Image>();
                transform = image.transform;
            }
            else if(image == null)
            {
                image = transform.gameObject.GetComponent<Image>();
            }

            // An empty spriteName takes the first sprite of the resource; otherwise the first
            // sprite with that exact name is used, and if none matches the Image keeps its
            // previous sprite.
            if (spriteName.Equals(string.Empty))
            {
                image.sprite = loader.resource[0];
            }
            else
            {
                for (int i = 0; i < loader.resource.Length; i++)
                {
                    if (loader.resource[i].name.Equals(spriteName))
                    {
                        image.sprite = loader.resource[i];
                        break;
                    }
                }
            }
            
            // Reapplies the color from SetColor (white by default), which also undoes the zero
            // alpha set in SetImage.
            image.color = color;
            image.enabled = true;
            image.SetNativeSize();

            loader.Destroy(false);
            loader = null;
            if (completeAction != null)
                completeAction();
        }
    }
}
