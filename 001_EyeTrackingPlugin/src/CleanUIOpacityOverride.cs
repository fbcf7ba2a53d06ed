/*
 * Abstract Unity component carrying a settable opacity value for other code.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class CleanUIOpacityOverride : MonoBehaviour
{
    public float OpacityOverride { get; set; }
}
