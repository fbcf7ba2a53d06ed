/*
 * Resolves two custom browser URL schemes into response streams for CefSharp. A gamehubfile URL is
 * rewritten by the nested URL handler into a file URL, and the resulting path is read from disk. A
 * gamehubresource URL is turned into a dotted name and looked up among the executing assembly's
 * embedded resources. Both branches pick a MIME type from the path's extension and wrap the stream
 * in a resource handler; an unknown scheme, a missing file or an unmatched resource name yields
 * null.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using CefSharp;

namespace Tobii.GameHub.CustomControls
{
    public class CefSharpSchemeHandlerFactory : ISchemeHandlerFactory
    {
        public string GameHubFileSchema => "gamehubfile";
        public string GameHubResourceSchema => "gamehubresource";

        public IResourceHandler Create(
            IBrowser browser,
            IFrame frame,
            string schemeName,
            IRequest request)
        {
            if (schemeName == GameHubFileSchema)
            {
                // The rewrite turns the custom prefix into file: and adds a colon after the host,
                // as worked through at _insertColonIndex.
                var url = _urlHandler.ReplaceUrl(request.Url);
                var uri = new Uri(url);
                var path = uri.Authority + uri.LocalPath;

                if (File.Exists(path))
                {
                    // The whole file is read into memory at once, so the returned stream holds no
                    // open file handle.
                    var stream = new MemoryStream(File.ReadAllBytes(path));
                    var mimeType = "text/html";

                    // The initial text/html is always overwritten, since every branch including
                    // default assigns a type. Matching is case-sensitive, so .HTML or .PNG fall to
                    // application/octet-stream.
                    switch (Path.GetExtension(path))
                    {
                        case ".html":
                            mimeType = "text/html";
                            break;
                        case ".js":
                            mimeType = "text/javascript";
                            break;
                        case ".png":
                            mimeType = "image/png";
                            break;
                        case ".appcache":
                        case ".manifest":
                            mimeType = "text/cache-manifest";
                            break;
                        default:
                            mimeType = "application/octet-stream";
                            break;
                    }

                    return ResourceHandler.FromStream(stream, mimeType);
                }
            }
            else if (schemeName == GameHubResourceSchema)
            {
                var uri = new Uri(request.Url);
                var path = uri.Authority + uri.LocalPath;
                // Trimming the trailing slash keeps the dotted name from ending in a dot.
                path = path.TrimEnd('/');

                var assembly = Assembly.GetExecutingAssembly();
                var manifestResources = Assembly.GetExecutingAssembly().GetManifestResourceNames();
                var resourcePath = path.Replace("/", ".");
                var resourceName = manifestResources.FirstOrDefault(n => n.ToLowerInvariant() == resourcePath);

                if (resourceName != null && assembly.GetManifestResourceInfo(resourceName) != null)
                {
                    var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
                    var mimeType = "text/html";

                    switch (Path.GetExtension(path))
                    {
                        case ".html":
                            mimeType = "text/html";
                            break;
                        case ".js":
                            mimeType = "text/javascript";
                            break;
                        case ".png":
                            mimeType = "image/png";
                            break;
                        case ".appcache":
                        case ".manifest":
                            mimeType = "text/cache-manifest";
                            break;
                        default:
                            mimeType = "application/octet-stream";
                            break;
                    }

                    return ResourceHandler.FromStream(stream, mimeType);
                }
            }
            
            return null;
        }

        private readonly SchemeHandlerFactoryUrlHandler _urlHandler = new SchemeHandlerFactoryUrlHandler();
        public class SchemeHandlerFactoryUrlHandler
        {
            private const string _replaceString = "gamehubfile:";
            private const string _replaceWith = "file:";

            private static int _insertColonIndex
            {
                get => _replaceString.Length + 3;
            }
            
            public string ReplaceUrl(string url)
            {
                // Replace swaps every occurrence of gamehubfile: in the string, not only the
                // leading one.
                return url.Insert(_insertColonIndex, ":").Replace(_replaceString, _replaceWith);
            }
        }
    }
}
