/*
 * Adds Width and Height to TobiiRectangle as edge differences, so Left 100 and Right 740 give a
 * width of 640; swapped edges give negative results.
 */
using Tobii.GameIntegration.Net;

namespace Tobii.GameHub.Infrastructure.Tobii
{
    public static class TobiiRectangleExtensions
    {
        public static int Width(this TobiiRectangle rectangle)
        {
            return (rectangle.Right - rectangle.Left);
        }

        public static int Height(this TobiiRectangle rectangle)
        {
            return (rectangle.Bottom - rectangle.Top);
        }
    }
}
