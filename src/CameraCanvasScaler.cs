using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class CameraCanvasScaler : CanvasScaler
{
    // Constant to use as base for logarithms.
    public const float kLogBase = 2f;

    // The canvas.
    private Canvas canvas;

    protected override void OnEnable()
    {
        // Find canvas.
        canvas = GetComponent<Canvas>();
        // Call base.
        base.OnEnable();
    }

    protected override void HandleScaleWithScreenSize()
    {
        // Base screen size.
        Vector2 screenSize = new Vector2(Screen.width, Screen.height);

        // If this is a screen space camera, take its viewport size into account when calculating the screen size.
        if (canvas.renderMode == RenderMode.ScreenSpaceCamera && canvas.worldCamera != null)
        {
            screenSize.x *= canvas.worldCamera.rect.width;
            screenSize.y *= canvas.worldCamera.rect.height;
        }
        float scaleFactor = 0;
        switch (m_ScreenMatchMode)
        {
            case ScreenMatchMode.MatchWidthOrHeight:
                {
                    // We take the log of the relative width and height before taking the average.
                    // Then we transform it back in the original space.
                    // the reason to transform in and out of logarithmic space is to have better behavior.
                    // If one axis has twice resolution and the other has half, it should even out if widthOrHeight value is at 0.5.
                    // In normal space the average would be (0.5 + 2) / 2 = 1.25
                    // In logarithmic space the average is (-1 + 1) / 2 = 0
                    float logWidth = Mathf.Log(screenSize.x / m_ReferenceResolution.x, kLogBase);
                    float logHeight = Mathf.Log(screenSize.y / m_ReferenceResolution.y, kLogBase);
                    float logWeightedAverage = Mathf.Lerp(logWidth, logHeight, m_MatchWidthOrHeight);
                    scaleFactor = Mathf.Pow(kLogBase, logWeightedAverage);
                    break;
                }
            case ScreenMatchMode.Expand:
                {
                    scaleFactor = Mathf.Min(screenSize.x / m_ReferenceResolution.x, screenSize.y / m_ReferenceResolution.y);
                    break;
                }
            case ScreenMatchMode.Shrink:
                {
                    scaleFactor = Mathf.Max(screenSize.x / m_ReferenceResolution.x, screenSize.y / m_ReferenceResolution.y);
                    break;
                }
        }

        SetScaleFactor(scaleFactor);
        SetReferencePixelsPerUnit(m_ReferencePixelsPerUnit);
    }
}
