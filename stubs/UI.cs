// Stands in for UnityEngine.UI, UnityEngine.Events and Canvas: plain UI state, button listeners, canvas scaling.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public Camera worldCamera;
        public float scaleFactor = 1;
        public float referencePixelsPerUnit = 100;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        [System.NonSerialized] List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray()) call();
        }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }

    public class Button : MonoBehaviour
    {
        public class ButtonClickedEvent : UnityEvent { }

        [field: System.NonSerialized] public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
    }

    public class Toggle : MonoBehaviour
    {
        public bool isOn;
    }

    public class Slider : MonoBehaviour
    {
        public float value;
    }

    public class Scrollbar : MonoBehaviour
    {
        public float value;
    }

    public class CanvasScaler : MonoBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize }
        public enum ScreenMatchMode { MatchWidthOrHeight, Expand, Shrink }

        public ScaleMode uiScaleMode;
        [SerializeField] protected ScreenMatchMode m_ScreenMatchMode;
        [SerializeField] protected Vector2 m_ReferenceResolution = new Vector2(800, 600);
        [SerializeField] protected float m_MatchWidthOrHeight;
        [SerializeField] protected float m_ReferencePixelsPerUnit = 100;
        [System.NonSerialized] Canvas target;

        protected virtual void OnEnable() => target = GetComponent<Canvas>();

        void Update()
        {
            if (uiScaleMode == ScaleMode.ScaleWithScreenSize) HandleScaleWithScreenSize();
        }

        /// <summary>
        /// Empty in this stub, so no scale factor is ever computed. Unity's CanvasScaler derives it
        /// from the screen size, reference resolution and match mode. It also handles
        /// ConstantPixelSize in Update, which this stub skips.
        /// </summary>
        protected virtual void HandleScaleWithScreenSize() { }

        protected void SetScaleFactor(float scaleFactor) => target.scaleFactor = scaleFactor;

        protected void SetReferencePixelsPerUnit(float referencePixelsPerUnit) => target.referencePixelsPerUnit = referencePixelsPerUnit;
    }
}
