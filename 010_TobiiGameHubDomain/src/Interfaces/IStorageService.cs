/*
 * Two plain value structs: FileDialogResult pairs a path with a HasValue flag, and the
 * Serializable WindowSize holds a window's height, width, top, left and maximized state.
 */
using System;

namespace Tobii.GameHub.Domain.Interfaces
{
    public struct FileDialogResult
    {
        public string Path { get; set; }
        public bool HasValue { get; set; }
    }

    [Serializable]
    public struct WindowSize
    {
        public double Height { get; set; }
        public double Width { get; set; }
        public double Top { get; set; }
        public double Left { get; set; }
        public bool Maximized { get; set; }
    }
}
