/*
 * Static helpers for the plugin. They load resources embedded in this assembly, cache asset
 * bundles built from them, do orbit and angle math, reach non-public members through reflection,
 * raise events through their backing field, and run a few scene queries. The reflection helpers
 * swallow every exception and return default(T), or do nothing, when a member is missing or the
 * call fails. Callers therefore cannot tell a missing member from a real default value. The
 * InParent variants look up members on an ancestor type chosen by GetTypeOfParent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using SimpleJSON;
using Tobii.Gaming;
using Tobii.G2OM;
using UnityEngine;

namespace EyeTrackingPlugin
{
    public static class Utils
    {
        /// <summary>
        /// Keyed by resource path, so each bundle is built once and repeated calls return the same
        /// AssetBundle.
        /// </summary>
        private static readonly Dictionary<string, AssetBundle> AssetBundles = new Dictionary<string, AssetBundle>();

        /// <summary>
        /// Screen centre in pixels, e.g. (960, 540) on a 1920 by 1080 screen; ViewportHalfScreen is
        /// the same point in viewport units.
        /// </summary>
        public static Vector2 HalfScreen => new Vector2(Screen.width, Screen.height) / 2f;
        public static Vector2 ViewportHalfScreen => Vector2.one / 2f;
        
        public static AssetBundle GetAssetBundle(string path)
        {
            if (AssetBundles.ContainsKey(path))
                return AssetBundles[path];

            AssetBundles[path] = AssetBundle.CreateFromMemoryImmediate(LoadBytesFromResources(path));
            return AssetBundles[path];
        }

        public static Texture2D LoadTextureFromResources(string path)
        {
            var bytes = LoadBytesFromResources(path);
            if (bytes == null) return null;

            // The 2 by 2 size is a placeholder; LoadImage resizes the texture to the decoded
            // image.
            var tex = new Texture2D(2, 2);
            tex.LoadImage(bytes);

            return tex;
        }

        public static string LoadTextFromResources(string path)
        {
            var assembly = Assembly.GetExecutingAssembly();
            // Resource names carry the root namespace as a prefix, so "TobiiLogo.png" is looked up
            // as EyeTrackingPlugin.TobiiLogo.png; a missing resource yields null.
            var resourcePath = "EyeTrackingPlugin." + path;
            using (Stream stream = assembly.GetManifestResourceStream(resourcePath))
            {
                if (stream != null)
                    using (StreamReader reader = new StreamReader(stream))
                        return reader.ReadToEnd();
            }

            return null;
        }

        public static byte[] LoadBytesFromResources(string path)
        {
            var assembly = Assembly.GetExecutingAssembly();
            var resourcePath = "EyeTrackingPlugin." + path;
            using (Stream stream = assembly.GetManifestResourceStream(resourcePath))
            {
                if (stream != null)
                    using (BinaryReader reader = new BinaryReader(stream))
                        return reader.ReadBytes((int)stream.Length);
            }

            return null;
        }

        public static float WrapAngle(float angle)
        {
            // Brings the angle into -180 to 180 inclusive: 370 becomes 10, -190 becomes 170, and
            // 180 is left as it is.
            while (angle > 180) { angle -= 360; }
            while (angle < -180) { angle += 360; }
            return angle;
        }

        public static Vector3 OrbitPositionOffset(Vector3 position, Quaternion rotation, Vector3 targetPosition)
        {
            // Rotates the offset from the target, not the position itself: position (1,0,0),
            // target at the origin and 90 degrees about Y give (0,0,-1).
            return rotation * (position - targetPosition);
        }

        public static Vector3 OrbitPosition(Vector3 position, Quaternion rotation, Vector3 targetPosition)
        {
            // Adding the target back turns the rotated offset into a world position that circles
            // the target.
            return OrbitPositionOffset(position, rotation, targetPosition) + targetPosition;
        }

        public static Vector3 OrbitPosition(Transform transform, Transform target)
        {
            return OrbitPosition(transform.position, transform.rotation, target.position);
        }

        public static Vector3 OrbitPosition(Component component, Component target)
        {
            return OrbitPosition(component.transform, target.transform);
        }

        public static T GetPrivateField<T>(this object instance, string fieldName)
        {
            try
            {
                // NonPublic | Instance on the runtime type does not find private fields declared
                // on base classes; those need the InParent variant.
                var field = instance?.GetType().GetField(fieldName, BindingFlags.NonPublic | BindingFlags.Instance);
                if (field != null)
                    return (T) field.GetValue(instance);
            }
            catch (Exception)
            {
                // ignored
            }

            return default(T);
        }

        public static T GetPrivateFieldInParent<T>(this object instance, string fieldName, int parentLevel = 1)
        {
            try
            {
                // Looks the field up on the ancestor parentLevel steps up, e.g. 1 for the direct
                // base class, but reads the value from the instance itself.
                var field = instance.GetTypeOfParent(parentLevel)
                                ?.GetField(fieldName, BindingFlags.NonPublic | BindingFlags.Instance);
                if (field != null)
                    return (T) field.GetValue(instance);
            }
            catch (Exception)
            {
                // ignored
            }

            return default(T);
        }

        public static T GetPublicField<T>(this object instance, string fieldName)
        {
            try
            {
                var field = instance?.GetType().GetField(fieldName, BindingFlags.Public | BindingFlags.Instance);
                if (field != null)
                    return (T) field.GetValue(instance);
            }
            catch (Exception)
            {
                // ignored
            }

            return default(T);
        }

        public static void SetPrivateField<T>(this object instance, string fieldName, T value)
        {
            try
            {
                var field = instance?.GetType().GetField(fieldName, BindingFlags.NonPublic | BindingFlags.Instance);
                if (field == null) return;

                field.SetValue(instance, value);
            }
            catch (Exception)
            {
                // ignored
            }
        }

        public static void SetPrivateFieldInParent<T>(this object instance, string fieldName, T value, int parentLevel = 1)
        {
            try
            {
                var field = instance.GetTypeOfParent(parentLevel)
                                ?.GetField(fieldName, BindingFlags.NonPublic | BindingFlags.Instance);
                if (field == null) return;

                field.SetValue(instance, value);
            }
            catch (Exception)
            {
                // ignored
            }
        }

        public static void SetPublicField<T>(this object instance, string fieldName, T value)
        {
            try
            {
                var field = instance?.GetType().GetField(fieldName, BindingFlags.Public | BindingFlags.Instance);
                if (field == null) return;

                field.SetValue(instance, value);
            }
            catch (Exception)
            {
                // ignored
            }
        }

        public static T GetPrivateProperty<T>(this object instance, string fieldName)
        {
            try
            {
                // Static is included, so static non-public properties are found as well; for
                // those, the instance argument is ignored.
                var property = instance?.GetType().GetProperty(fieldName, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);
                if (property != null)
                    return (T)property.GetValue(instance, null);
            }
            catch (Exception)
            {
                // ignored
            }

            return default(T);
        }

        public static void SetPrivateProperty<T>(this object instance, string fieldName, T value)
        {
            try
            {
                var property = instance?.GetType().GetProperty(fieldName, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);
                if (property == null) return;

                property.SetValue(instance, value, null);
            }
            catch (Exception)
            {
                // ignored
            }
        }

        public static T InvokePrivateMethod<T>(this object instance, string methodName, params object[] parameters)
        {
            try
            {
                // If the name is overloaded, GetMethod throws AmbiguousMatchException, which is
                // swallowed, so nothing is called.
                var method = instance?.GetType().GetMethod(methodName, BindingFlags.NonPublic | BindingFlags.Instance);
                if (method != null) return (T) method.Invoke(instance, parameters);
            }
            catch (Exception)
            {
                // ignored
            }

            return default(T);
        }

        public static T InvokePrivateMethodInParent<T>(this object instance, int parentLevel, string methodName, params object[] parameters)
        {
            try
            {
                // If the hierarchy is shorter than parentLevel, the type is null; the call then
                // throws inside the try and default(T) is returned.
                var method = instance.GetTypeOfParent(parentLevel).GetMethod(methodName, BindingFlags.NonPublic | BindingFlags.Instance);
                if (method != null)
                    return (T)method.Invoke(instance, parameters);
            }
            catch (Exception)
            {
                // ignored
            }

            return default(T);
        }


        public static void InvokePrivateMethod(this object instance, string methodName, params object[] parameters)
        {
            try
            {
                var method = instance?.GetType().GetMethod(methodName, BindingFlags.NonPublic | BindingFlags.Instance);
                if (method == null) return;

                method.Invoke(instance, parameters);
            }
            catch (Exception)
            {
                // ignored
            }
        }

        public static void InvokePrivateMethodInParent(this object instance, int parentLevel, string methodName, params object[] parameters)
        {
            try
            {
                var method = instance.GetTypeOfParent(parentLevel).GetMethod(methodName, BindingFlags.NonPublic | BindingFlags.Instance);
                if (method == null) return;

                method.Invoke(instance, parameters);
            }
            catch (Exception)
            {
                // ignored
            }
        }

        public static void InvokePublicMethod(this object instance, string methodName, params object[] parameters)
        {
            try
            {
                var method = instance?.GetType().GetMethod(methodName, BindingFlags.Public | BindingFlags.Instance);
                if (method == null) return;

                method.Invoke(instance, parameters);
            }
            catch (Exception)
            {
                // ignored
            }
        }

        public static T GetStaticClassPrivateField<T>(string fieldName)
        {
            // Searches type T itself, so this only fits a static field whose type is the class
            // that declares it.
            return GetStaticClassPrivateField<T>(typeof(T), fieldName);
        }

        public static T GetStaticClassPrivateField<T>(Type type, string fieldName)
        {
            try
            {
                var field = type.GetField(fieldName, BindingFlags.Static | BindingFlags.NonPublic);
                if (field != null)
                    return (T)field.GetValue(null);
            }
            catch (Exception)
            {
                // ignored
            }

            return default(T);
        }

        public static void SetStaticClassPrivateField(Type type, string fieldName, object value)
        {
            try
            {
                var field = type.GetField(fieldName, BindingFlags.Static | BindingFlags.NonPublic);
                field?.SetValue(null, value);
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Steps up BaseType parentLevel times. Level 0 returns the runtime type, and the result
        /// becomes null once the chain goes past object.
        /// </summary>
        private static Type GetTypeOfParent(this object instance, int parentLevel = 1)
        {
            var type = instance?.GetType();

            for (var i = 0; type != null && i < parentLevel; type = type.BaseType, i++)
            {
                /* Basically just keep digging up the type hierarchy level-by-level */
            }

            return type;
        }

        /// <summary>
        /// The name must be that of the field behind a field-like event. Unlike the helpers above,
        /// this throws if the field is missing; null when the event has no subscribers.
        /// </summary>
        public static Delegate[] GetEvent(this object onMe, string invokeMe, params object[] eventParams)
        {
            MulticastDelegate eventDelegate = 
                (MulticastDelegate) onMe.GetType().GetField
                    (invokeMe, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(onMe);
            return eventDelegate?.GetInvocationList();
        }

        // Fire event
        public static void FireEvent(this object onMe, string invokeMe, params object[] eventParams)
        {
            // As in GetEvent, a missing field throws here instead of being ignored.
            MulticastDelegate eventDelegate =
                (MulticastDelegate)onMe.GetType().GetField
                    (invokeMe, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(onMe);
            if (eventDelegate == null) return;
            var delegates = eventDelegate.GetInvocationList();

            foreach(Delegate del in delegates)
            {
                // Handlers are called through reflection in invocation-list order, and nothing is
                // caught. A handler's exception arrives wrapped in TargetInvocationException and
                // stops the remaining handlers.
                del.Method.Invoke(del.Target, eventParams);
            }
        }

        public static void SetLayer(this Transform trans, int layer)
        {
            // Recurses through every descendant, so the whole hierarchy ends up on the layer.
            trans.gameObject.layer = layer;
            foreach (Transform child in trans)
                child.SetLayer(layer);
        }

        public static bool IsStale(this GazePoint gazePoint)
        {
            // Compared against Time.unscaledTime, so the timestamp has to be in seconds on that
            // clock; points older than one second count as stale.
            return Time.unscaledTime - gazePoint.Timestamp > 1f;
        }

        public static float DistanceToLine(Vector3 lineStartPoint, Vector3 lineEndPoint, Vector3 point, out Vector3 intersectPoint)
        {
            // Projects onto the infinite line, not the segment: start (0,0,0), end (2,0,0) and
            // point (1,3,0) give intersection (1,0,0) and distance 3. Equal endpoints give a zero
            // heading, so the intersection is the start and the distance is 0.
            Vector3 heading = (lineEndPoint - lineStartPoint).normalized;
            intersectPoint = lineStartPoint + heading * Vector3.Dot(heading, point - lineStartPoint);
            return Vector3.Cross(heading, point - lineStartPoint).magnitude;
        }

        public static bool IsObjectInFrontOfCamera(Camera camera, GameObject ob)
        {
            var obPos = camera.WorldToViewportPoint(ob.transform.position);
            // Tests only the object's pivot, with strict bounds, so an object exactly on a
            // viewport edge or on the camera plane counts as outside.
            return (obPos.z > 0 && (obPos.x > 0 && obPos.x < 1) && (obPos.y > 0 && obPos.y < 1));
        }
    }
}
