namespace Tobii.GameHub.CustomControls
{
    /// <summary>
    /// Published when the embedded browser fails to load a page.
    /// </summary>
    public class BrowserErrorMessage
    {
        public BrowserErrorMessage(string url)
        {
            Url = url;
        }

        public string Url { get; }
    }
}
