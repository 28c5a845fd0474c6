/*
 * Holds a screenshot path and a size multiplier defaulting to six.
 */
using UnityEngine;

public class ScreenshotTaker : MonoBehaviour
{
    public string _screenshotPath;

    public int _resolutionSuperSizeFactor = 6;
}
