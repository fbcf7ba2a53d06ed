namespace EyeTrackingPlugin
{
    /// <summary>
    /// The Observer game's features: the extended view on the observer camera.
    /// </summary>
    public partial class EyeTrackingPluginManager
    {
        partial void AttachFeatures()
        {
            var camera = VisualEffect.instance != null ? VisualEffect.instance.observerCamera : null;
            if (camera != null && camera.GetComponent<ExtendedViewObserverCamera>() == null)
            {
                camera.gameObject.AddComponent<ExtendedViewObserverCamera>();
            }
        }
    }
}
