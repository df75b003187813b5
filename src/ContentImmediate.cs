/*
 * Computes the size a ContentSizeFitter would give its RectTransform right away instead of waiting
 * for the next layout pass. GetPreferredSize forces an immediate layout rebuild, then asks each
 * axis for its min or preferred size according to the fitter's mode on that axis. Both component
 * lookups are cached lazily in the two fields.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Add this Component to a GameObject has ContentSizeFitter.
/// It computes the fitted size immediately.
/// </summary>
[RequireComponent(typeof(ContentSizeFitter))]
public class ContentImmediate : MonoBehaviour
{
    #region  Variables 
    RectTransform m_RectTransform;
    ContentSizeFitter m_ContentSizeFitter;

    RectTransform rectTransform
    {
        get
        {
            if (m_RectTransform == null)
            {
                m_RectTransform = GetComponent<RectTransform>();
            }
            return m_RectTransform;
        }
    }
    ContentSizeFitter contentSizeFitter
    {
        get
        {
            if (m_ContentSizeFitter == null)
            {
                m_ContentSizeFitter = GetComponent<ContentSizeFitter>();
            }
            return m_ContentSizeFitter;
        }
    }
    #endregion

    /// <summary>
    /// Gets the preferred size. Same with LayoutRebuilder.ForceRebuildLayoutImmediate ().
    /// </summary>
    /// <returns>The preferred size.</returns>
    public Vector2 GetPreferredSize()
    {
        // Rebuilding first makes the LayoutUtility reads below see current layout values.
        LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransform);

        // Axis 0 is horizontal and 1 vertical, so the result is (width, height).
        return new Vector2(HandleSelfFittingAlongAxis(0), HandleSelfFittingAlongAxis(1));
    }

    float HandleSelfFittingAlongAxis(int axis)
    {
        ContentSizeFitter.FitMode ft = axis == 0 ? contentSizeFitter.horizontalFit : contentSizeFitter.verticalFit;

        // Only MinSize is special-cased; Unconstrained and PreferredSize both fall through to the
        // preferred size.
        if (ft == ContentSizeFitter.FitMode.MinSize)
        {
            return LayoutUtility.GetMinSize(rectTransform, axis);
        }
        return LayoutUtility.GetPreferredSize(rectTransform, axis);
    }
}
