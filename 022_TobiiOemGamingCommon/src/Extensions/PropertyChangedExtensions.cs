using System;

namespace Tobii.Oem.Gaming.Common.Extensions
{
    public static class PropertyChangedExtensions
    {
        /// <summary>
        /// Calls raisePropertyChanged with the name of every public property of the object.
        /// </summary>
        public static void RaiseOnAllChildPropertyChanged(this object self, Action<string> raisePropertyChanged)
        {
            foreach (var property in self.GetType().GetProperties())
            {
                raisePropertyChanged(property.Name);
            }
        }
    }
}
