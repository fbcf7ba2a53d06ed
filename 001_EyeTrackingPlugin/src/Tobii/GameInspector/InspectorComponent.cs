/*
 * Draws a runtime inspector panel for one Unity Component, using IMGUI (GUILayout) and reflection.
 * ShowComponent or ShowBehaviour draws a collapsible box headed by the component's type name. When
 * the box is expanded, ShowProperties and ShowFields read each member's current value and pass it
 * to DrawObject or DrawList. Those two methods draw a type-specific control, update the value
 * through their ref argument and return true when it changed, and the caller then writes it back
 * with SetValue. Expansion and enum-popup state is kept per member in two dictionaries on the
 * instance. The owning GameInspector supplies the targeted GameObject for the "insert value"
 * buttons and receives selection requests.
 */
using UnityEngine;
using System.Reflection;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Tobii.GameInspector
{
    /// <summary>
    /// Used by the Inspector. This class handles drawing and controls of individual components.
    /// </summary>
    public class InspectorComponent
    {
        /// <summary>
        /// Boolean for if this component is expanded or not.
        /// </summary>
        private bool _expanded;
        /// <summary>
        /// The Component to be drawed.
        /// </summary>
        private Component _component;
        /// <summary>
        /// The build containing this component.
        /// </summary>
        private GameInspector _build;
        /// <summary>
        /// Buffer for the materials array of a renderer.
        /// </summary>
        private Material[] _materialArrayBuffer;
        /// <summary>
        /// Buffer for the shared materials array of a renderer.
        /// </summary>
        private Material[] _sharedMaterialArrayBuffer;
        /// <summary>
        /// Dictionary that handle multiple popups because one will not work.
        /// </summary>
        private Dictionary<object, Popup> _fieldPopups = new Dictionary<object, Popup>();
        /// <summary>
        /// Dictionary that handle opened lists because one is not enough.
        /// </summary>
        private Dictionary<object, bool> _fieldExpand = new Dictionary<object, bool>();


        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="build">The GameInspector containing this component.</param>
        /// <param name="component">The Component to be represented by this class.</param>
        /// <returns>A InspectorComponent object.</returns>
        public InspectorComponent(GameInspector build, Component component)
        {
            // Only references are stored here. Every value is read from the component again on
            // each draw, so the panel always shows the component's current state.
            this._component = component;
            this._build = build;
        }

        /// <summary>
        /// Shows this component.
        /// </summary>
        public void ShowComponent()
        {
            // Must be called from an OnGUI pass. Every Begin call below is matched by an End call
            // on all paths, so the caller's layout stays balanced.
            Type componentType = _component.GetType();
            GUILayout.BeginVertical(GUI.skin.box);
            GUILayout.BeginHorizontal();
            // The button label shows the next action: "+" when collapsed and "-" when expanded.
            // The _expanded flag is per instance, so each component keeps its own open state
            // between frames.
            if (GUILayout.Button(_expanded ? "-" : "+", GUILayout.Width(20), GUILayout.Height(20)))
            {
                _expanded = !_expanded;
                // Marks the click as consumed so that controls drawn later in the same pass do not
                // also react to it.
                Event.current.Use();
            }
            DrawFunctions.DrawTitle(componentType.Name);
            GUILayout.EndHorizontal();
            // Members are only enumerated and read while the box is expanded. A collapsed
            // component costs no reflection and calls no property getters.
            if (_expanded)
            {
                ShowProperties();
                ShowFields();
            }
            GUILayout.EndVertical();
        }

        /// <summary>
        /// Show the properties of the attached component.
        /// </summary>
        public void ShowProperties()
        {
            DrawFunctions.DrawTitle(" --- Properties --- ");
            foreach (PropertyInfo property in GetPropertyNames(_component))
            {
                // Indexers are skipped because they cannot be read without an index argument.
                if (property.GetIndexParameters().Length == 0)
                {

                    // These four properties exist on every Component and are excluded from the
                    // list.
                    if (property.Name == "transform" ||
                        property.Name == "gameObject" ||
                        property.Name == "tag" ||
                        property.Name == "name") continue;

                    #region Settabble & Gettable & Comments
                    bool canWrite, canRead, obsolete, isHidden;

                    // GetSetMethod(true) also returns non-public accessors, so the IsPublic check
                    // is what decides editability. For example, a property declared as { get;
                    // private set; } gets canWrite false and is shown read-only.
                    canWrite = property.CanWrite && property.GetSetMethod(true) != null && property.GetSetMethod(true).IsPublic;
                    canRead = property.CanRead && property.GetGetMethod(true) != null && property.GetGetMethod(true).IsPublic;
                    obsolete = false;
                    isHidden = false;

                    // Obsolete properties are dropped entirely. Header and Space attributes are
                    // drawn as titles and gaps, as in the editor. HideInInspector does not hide
                    // the row; it only adds a prefix to the tooltip.
                    foreach (object customAttribute in property.GetCustomAttributes(false))
                    {
                        if (customAttribute is ObsoleteAttribute)
                        {
                            obsolete = true;
                            break;
                        }
                        if (customAttribute is HeaderAttribute)
                        {
                            DrawFunctions.DrawTitle(((HeaderAttribute)customAttribute).header);
                        }
                        if (customAttribute is HideInInspector){
                            isHidden = true;
                        }
                        if (customAttribute is SpaceAttribute)
                        {
                            GUILayout.Space(((SpaceAttribute)customAttribute).height);
                        }
                    }

                    if (obsolete) continue;
                    #endregion

                    GUILayout.BeginHorizontal();

                    // Static properties get a magenta label. The colour is reset to white right
                    // after the label so the change does not spread to later controls.
                    if (property.GetGetMethod(true) != null && property.GetGetMethod(true).IsStatic)
                    {
                        GUI.contentColor = Color.magenta;
                    }

                    // The second GUIContent argument is the tooltip. It shows the declared type
                    // and name, for example "Single fieldOfView", with a "[HideInInspector] "
                    // prefix where that attribute is present.
                    GUILayout.Label(new GUIContent(property.Name, (isHidden ? "[HideInInspector] " : "") + property.PropertyType.Name + " " + property.Name));
                    GUI.contentColor = Color.white;
                    GUILayout.Space(20);


                    object valueObj = null;
                    // Getters can throw, for example when a value is not available in the current
                    // context. A failing read turns the row into an "unreadable" label instead of
                    // aborting the whole panel.
                    try
                    {
                        valueObj = canRead ? property.GetValue(_component, null) : null;
                    }
                    catch (Exception)
                    {
                        GUILayout.Label("unreadable");
                        // The horizontal group opened for this row must be closed before continue,
                        // or the Begin/End calls would get out of balance and break the rest of
                        // the layout.
                        GUILayout.EndHorizontal();
                        continue;
                    }

                    // When the value is null, or the property has no public getter, only a text
                    // label is shown. Neither case gets an editor.
                    if (valueObj != null)
                    {
                        // Are we dealing with a IList or an array
                        if (valueObj.GetType().IsArray | valueObj.GetType() is System.Collections.IList)
                        {
                            // For a read-only collection, DrawList is still called so the elements
                            // are displayed, and its result is ignored.
                            if (canWrite)
                            {
                                if (DrawList(valueObj.GetType().Name, ref valueObj, property.Name))
                                {
                                    property.SetValue(_component, valueObj, null);
                                };
                            }
                            else
                                DrawList(valueObj.GetType().Name, ref valueObj, property.Name);
                        }
                        else if (property.Name == "cullingMask" && canWrite)
                        {
                            // cullingMask is an int. Drawing it as "LayerMask" lists the names of
                            // the set layers instead of a bare number.
                            if (DrawObject("LayerMask", ref valueObj))
                            {
                                property.SetValue(_component, valueObj, null);
                            }
                        }
                        else
                        {
                            if (canWrite)
                            {
                                // Generic lists arrive here as well: PropertyType.Name is "List`1"
                                // for them, and DrawObject sends that case on to DrawList.
                                if (DrawObject(property.PropertyType.Name, ref valueObj, property.Name))
                                {
                                    property.SetValue(_component, valueObj, null);
                                }
                            }
                            else
                            {
                                // Read-only values are drawn for display and the return value is
                                // dropped. A Material, however, is edited in place by DrawObject,
                                // so its changes still apply.
                                DrawObject(property.PropertyType.Name, ref valueObj, property.Name);
                            }
                        }
                    }
                    else
                    {
                        // Distinguishes a readable property that returned null from one that has
                        // no public getter.
                        GUILayout.Label(canRead ? "null" : "unreadable");
                    }

                    GUILayout.EndHorizontal();
                }
            }
        }

        /// <summary>
        /// Show the fields of the attached component.
        /// </summary>
        public void ShowFields()
        {
            DrawFunctions.DrawTitle(" --- Fields --- ");
            // GetFieldNames includes non-public fields, but only public ones and those marked
            // SerializeField pass the filter below. This matches what the editor inspector would
            // show.
            foreach (FieldInfo field in GetFieldNames(_component))
            {

                #region Comments
                bool isHidden = false;
                bool serializeField = false;

                foreach (object customAttribute in field.GetCustomAttributes(false))
                {
                    if (customAttribute is HeaderAttribute)
                    {
                        DrawFunctions.DrawTitle(((HeaderAttribute)customAttribute).header);
                    }
                    if (customAttribute is HideInInspector)
                    {
                        isHidden = true;
                    }
                    if (customAttribute is SpaceAttribute)
                    {
                        GUILayout.Space(((SpaceAttribute)customAttribute).height);
                    }
                    if (customAttribute is SerializeField)
                    {
                        serializeField = true;
                    }
                }
                #endregion

                // The non-short-circuit | has no effect on the result here. A field is shown when
                // it is public or carries SerializeField.
                if (field.IsPublic | serializeField)
                {
                    // Constant (literal) fields are drawn in red, and their values are never
                    // written back.
                    bool writable = !field.IsLiteral;

                    GUILayout.BeginHorizontal();

                    // Static fields are drawn in magenta. A constant is also static, so the red
                    // colour set next overrides the magenta.
                    if (field.IsStatic)
                    {
                        GUI.contentColor = Color.magenta;
                    }

                    if (field.IsLiteral)
                    {
                        GUI.contentColor = Color.red;
                    }

                    GUILayout.Label(new GUIContent(field.Name, (isHidden ? "[HideInInspector] " : "") + field.FieldType.Name + " " + field.Name));
                    GUI.contentColor = Color.white;
                    GUILayout.Space(20);
                    // FieldInfo.GetValue ignores the instance argument for static fields, so the
                    // same call serves both kinds.
                    object valueObj = field.GetValue(this._component);

                    if (valueObj != null)
                    {

                        // Are we dealing with a IList or an array
                        if (valueObj.GetType().IsArray | valueObj.GetType() is System.Collections.IList)
                        {
                            // The single & evaluates DrawList even for constants, so the control
                            // is still drawn. Only the write-back depends on writable.
                            if (DrawList(valueObj.GetType().Name, ref valueObj) & writable)
                            {
                                field.SetValue(_component, valueObj);
                            }
                        }
                        else
                        {
                            // The field's declared type name chooses the editor. For example, a
                            // field declared as Component that holds a Camera falls through to
                            // DrawObject's default case.
                            if (DrawObject(field.FieldType.Name, ref valueObj, field.Name) & writable)
                            {
                                field.SetValue(_component, valueObj);
                            }
                        }
                    }
                    else
                    {
                        GUILayout.Label("null");

                        // A null GameObject, Transform or Camera field gets an insert button that
                        // fills it from the inspector's targeted object. The Camera button only
                        // appears when that object has a Camera.
                        if (writable)
                        {
                            if (field.FieldType.Name == "GameObject")
                            {
                                // The && short-circuit means the button is only created, and can
                                // only be clicked, when a target exists.
                                if (_build.targetedGameObject != null
                                    && GUILayout.Button(new GUIContent("↩", "Insert value"), GUILayout.Width(20), GUILayout.Height(20)))
                                {
                                    valueObj = _build.targetedGameObject;
                                    Event.current.Use();
                                }
                            }
                            if (field.FieldType.Name == "Transform")
                            {
                                if (_build.targetedGameObject != null
                                    && GUILayout.Button(new GUIContent("↩", "Insert value"), GUILayout.Width(20), GUILayout.Height(20)))
                                {
                                    valueObj = _build.targetedGameObject.transform;
                                    Event.current.Use();
                                }
                            }
                            if (field.FieldType.Name == "Camera")
                            {
                                if (_build.targetedGameObject != null
                                    && _build.targetedGameObject.GetComponent<Camera>() != null
                                    && GUILayout.Button(new GUIContent("↩", "Insert value"), GUILayout.Width(20), GUILayout.Height(20)))
                                {
                                    valueObj = _build.targetedGameObject.GetComponent<Camera>();
                                    Event.current.Use();
                                }
                            }

                            // This runs on every draw of a writable null field. It writes back
                            // null unless one of the buttons above assigned a value during this
                            // pass.
                            field.SetValue(_component, valueObj);
                        }
                    }

                    GUILayout.EndHorizontal();
                }
            }
        }

        /// <summary>
        /// Draws a special MonoBehaviour.
        /// </summary>
        public void ShowBehaviour()
        {
            // Requires the component to be a MonoBehaviour. The as-cast yields null for any other
            // type, and the first member access would then throw.
            MonoBehaviour mb = _component as MonoBehaviour;

            Type componentType = mb.GetType();
            GUILayout.BeginVertical(GUI.skin.box);
            GUILayout.BeginHorizontal();
            if (GUILayout.Button(_expanded ? "-" : "+", GUILayout.Width(20), GUILayout.Height(20)))
            {
                _expanded = !_expanded;
                Event.current.Use();
            }
            // The toggle's result is assigned to enabled on every draw. A click disables or
            // enables the behaviour immediately, with no separate write-back step.
            mb.enabled = GUILayout.Toggle(mb.enabled, "", GUILayout.Width(20), GUILayout.Height(20));
            DrawFunctions.DrawTitle(componentType.Name);
            GUILayout.EndHorizontal();
            if (_expanded)
            {
                ShowProperties();
                ShowFields();
            }
            GUILayout.EndVertical();
        }

        /// <summary>
        /// Draws a simple object
        /// </summary>
        /// <param name="typeName">The type of the object</param>
        /// <param name="valueObj">The object</param>
        /// <param name="fieldName">Name of the field or property containing the object.</param>
        /// <returns>Returns true if any field of the object has changed.</returns>
        private bool DrawObject(string typeName, ref object valueObj, string fieldName = null)
        {
            // Callers pass only non-null values, so ToString here does not throw. The string is
            // used as the starting text for Int32 and String fields and as the label in the
            // default case.
            string valueString = valueObj.ToString();
            bool boolean = false;

            // Matching is done on the short type name without its namespace. Members pass their
            // declared type name; list elements pass the runtime type name of each element.
            switch (typeName)
            {
                case "Boolean":
                    {
                        var valueBool = (bool)valueObj;
                        // The toggle is compared with the old value, so a click flips the bool and
                        // sets the change flag only in that one pass.
                        if (GUILayout.Toggle((bool)valueObj, "") != valueBool)
                        {
                            valueObj = !valueBool;
                            boolean = true;
                        }
                        break;
                    }
                case "Int32":
                    {
                        int valueInt;
                        // The new text is applied only when DrawFunctions.Textfield returns true
                        // and the text parses. For example, "12" becomes 12, while "12a" leaves
                        // the old value unchanged.
                        if (DrawFunctions.Textfield(ref valueString) && int.TryParse(valueString, out valueInt))
                        {
                            valueObj = valueInt;
                            boolean = true;
                        }
                        break;
                    }
                case "Single":
                    {
                        float valueFloat;
                        // The float is unboxed, edited through DrawFunctions.DrawAndGetFloat with
                        // an empty label, and boxed again only when a change is reported.
                        valueFloat = (float)valueObj;
                        if (DrawFunctions.DrawAndGetFloat("", ref valueFloat))
                        {
                            valueObj = valueFloat;
                            boolean = true;
                        }
                        break;
                    }
                case "String":
                    {
                        if (DrawFunctions.Textfield(ref valueString))
                        {
                            valueObj = valueString;
                            boolean = true;
                        }
                        break;
                    }
                case "Texture":
                    {
                        Texture valueTexture;
                        valueTexture = (Texture)valueObj;

                        GUILayout.Label(valueTexture.name);
                        GUILayout.Label(valueTexture, GUILayout.Width(40), GUILayout.Height(20));
                    }
                    break;
                case "Texture2D":
                    {
                        Texture2D valueTexture;
                        valueTexture = (Texture2D)valueObj;

                        GUILayout.Label(valueTexture.name);
                        GUILayout.Label(valueTexture, GUILayout.Width(40), GUILayout.Height(20));
                    }
                    break;
                // A Sprite is shown through its underlying texture. The preview is scaled to 40 by
                // 20 pixels.
                case "Sprite":
                    {
                        Texture2D valueTexture;
                        valueTexture = ((Sprite)valueObj).texture;

                        GUILayout.Label(valueTexture.name);
                        GUILayout.Label(valueTexture, GUILayout.Width(40), GUILayout.Height(20));
                    }
                    break;
                case "GameObject":
                    {
                        var gameObject = (GameObject)valueObj;
                        // Unity's overloaded == also treats a destroyed object as null. Such a
                        // reference is reported as "unassigned" even though valueObj itself is not
                        // null.
                        if (gameObject == null)
                        {
                            GUILayout.Label("unassigned");
                        }
                        else
                        {
                            // The second GUIContent argument is a tooltip. It reads "Prefab" when
                            // InspectorHeader.GetGameObjectPath returns that string and
                            // "GameObject" otherwise. Clicking the name selects that object in the
                            // inspector.
                            var icon = InspectorHeader.GetGameObjectPath(gameObject) == "Prefab" ? "Prefab" : "GameObject";

                            if (GUILayout.Button(new GUIContent(gameObject.name, icon)))
                            {
                                _build.SetSelectedGameObject(gameObject);
                                Event.current.Use();
                            }

                            // The insert button replaces the reference with the inspector's
                            // targeted GameObject and reports a change, so the caller writes it
                            // back.
                            if (_build.targetedGameObject != null
                                && GUILayout.Button(new GUIContent("↩", "Insert value"), GUILayout.Width(20), GUILayout.Height(20)))
                            {
                                valueObj = _build.targetedGameObject;
                                boolean = true;
                                Event.current.Use();
                            }
                        }
                        break;
                    }
                case "Transform":
                    {
                        var transform = (Transform)valueObj;
                        if (GUILayout.Button(new GUIContent(transform.name, "Transform")))
                        {
                            _build.SetSelectedGameObject(transform.gameObject);
                            Event.current.Use();
                        }
                        if (_build.targetedGameObject != null
                            && GUILayout.Button(new GUIContent("↩", "Insert value"), GUILayout.Width(20), GUILayout.Height(20)))
                        {
                            valueObj = _build.targetedGameObject.transform;
                            boolean = true;
                            Event.current.Use();
                        }
                        break;
                    }
                case "LayerMask":
                    {
                        // The value arrives as a LayerMask or as a plain int, for example when
                        // cullingMask is drawn under this name. Both are turned into layer names
                        // by GetLayers, and no change is ever reported for them.
                        if (valueObj is LayerMask)
                        {
                            var lm = (LayerMask)valueObj;
                            var layers = GetLayers(lm);
                            GUILayout.Label(string.Join(", ", layers));
                        }
                        else
                        {
                            var layers = GetLayers((int)valueObj);
                            GUILayout.Label(string.Join(", ", layers));
                        }
                        break;
                    }
                case "Vector2":
                    {
                        {
                            GUILayout.Label("Vector2");
                            // The vector, bounds, rect, colour and material editors end the
                            // caller's horizontal row and start a new one indented by 20 pixels.
                            // This relies on the caller having opened a horizontal group and
                            // closing whatever group is left open afterwards.
                            GUILayout.EndHorizontal();
                            GUILayout.BeginHorizontal();
                            GUILayout.Space(20);
                            var valueVector2 = (Vector2)valueObj;
                            if (DrawFunctions.VectorField(ref valueVector2))
                            {
                                valueObj = valueVector2;
                                boolean = true;
                            }
                            break;
                        }
                    }
                case "Vector3":
                    {
                        GUILayout.Label("Vector3");
                        GUILayout.EndHorizontal();
                        GUILayout.BeginHorizontal();
                        GUILayout.Space(20);
                        // Vector3 follows the same pattern as Vector2: unbox, edit through
                        // DrawFunctions.VectorField, and re-box only on change.
                        var valueVector3 = (Vector3)valueObj;

                        if (DrawFunctions.VectorField(ref valueVector3))
                        {
                            valueObj = valueVector3;
                            boolean = true;
                        }
                        break;
                    }
                case "Vector4":
                    {
                        GUILayout.Label("Vector4");
                        GUILayout.EndHorizontal();
                        GUILayout.BeginHorizontal();
                        GUILayout.Space(20);
                        var valueVector4 = (Vector4)valueObj;

                        if (DrawFunctions.VectorField(ref valueVector4))
                        {
                            valueObj = valueVector4;
                            boolean = true;
                        }
                        break;
                    }
                case "Bounds":
                    {
                        // Bounds is edited as two vectors, center and extents, each on its own
                        // indented row.
                        Bounds valueBounds = (Bounds)valueObj;

                        var valueVectorCenter = valueBounds.center;
                        var valueVectorExtents = valueBounds.extents;

                        GUILayout.Label("Bounds");
                        GUILayout.EndHorizontal();
                        GUILayout.BeginHorizontal();
                        GUILayout.Space(20);
                        GUILayout.Label("Center:");
                        var center = DrawFunctions.VectorField(ref valueVectorCenter);
                        GUILayout.EndHorizontal();
                        GUILayout.BeginHorizontal();
                        GUILayout.Space(20);
                        GUILayout.Label("Extents:");
                        // The center result was stored before the extents field is drawn. Either
                        // change rebuilds the Bounds from both current vectors.
                        if (DrawFunctions.VectorField(ref valueVectorExtents) | center)
                        {
                            valueBounds.center = valueVectorCenter;
                            valueBounds.extents = valueVectorExtents;
                            valueObj = valueBounds;
                            boolean = true;
                        }

                        break;
                    }
                case "Rect":
                    {
                        Rect valueRect = (Rect)valueObj;

                        GUILayout.Label("Rect");
                        GUILayout.EndHorizontal();
                        GUILayout.BeginHorizontal();
                        GUILayout.Space(20);

                        bool change = false;


                        var valueX = valueRect.x;
                        var valueY = valueRect.y;
                        var valueW = valueRect.width;
                        var valueH = valueRect.height;

                        // All four fields are drawn on every pass, since each result is only ORed
                        // into change. The Rect is rebuilt from all four local values together.
                        if (DrawFunctions.DrawAndGetFloat("X", ref valueX)) change = true;
                        if (DrawFunctions.DrawAndGetFloat("Y", ref valueY)) change = true;
                        GUILayout.EndHorizontal();
                        GUILayout.BeginHorizontal();
                        GUILayout.Space(20);
                        if (DrawFunctions.DrawAndGetFloat("Width", ref valueW)) change = true;
                        if (DrawFunctions.DrawAndGetFloat("Height", ref valueH)) change = true;
                        if (change)
                        {
                            valueRect.width = valueW;
                            valueRect.height = valueH;
                            valueRect.x = valueX;
                            valueRect.y = valueY;
                            valueObj = valueRect;
                            boolean = true;
                        }

                        break;
                    }
                case "Color":
                    {
                        // A swatch of the current colour is drawn first. The colour's channels are
                        // then edited on the next row through VectorField.
                        Color valueColor = (Color)valueObj;

                        DrawFunctions.DrawColor(valueColor);

                        GUILayout.EndHorizontal();
                        GUILayout.BeginHorizontal();
                        if (DrawFunctions.VectorField(ref valueColor))
                        {
                            valueObj = valueColor;
                            boolean = true;
                        }
                        break;
                    }
                case "AudioClip":
                    {
                        // AudioClip

                        var audioClip = (AudioClip)valueObj;

                        // Get the data samples
                        var audioSamples = new float[audioClip.samples * audioClip.channels];
                        // The buffer holds samples × channels floats. GetData fills it from the
                        // start of the clip, with channels interleaved.
                        audioClip.GetData(audioSamples, 0);

                        // Create a texture to render on to
                        var waveform = new Texture2D(100, 25);

                        // We need to draw 100 samples
                        for (int t = 0; t < waveform.width; t++)
                        {

                            // Work out the height of the waveform at this point
                            int index = (int)((audioSamples.Length) * ((float)t / (float)waveform.width));
                            // t is mapped proportionally across the whole buffer. For 88200
                            // floats, t = 50 reads index 44100, and since t stays below 100 the
                            // index stays in range. A sample of 0.4 gives a height of 0.4 × 25 ×
                            // 0.5 = 5 pixels.
                            float height = (audioSamples[index] * (float)waveform.height * 0.5f);

                            // Draw the vertical line that becomes the waveform
                            for (int y = 0; y < waveform.height; y++)
                            {
                                // Pixels between the two bounds around the vertical midpoint of
                                // 12.5 are drawn orange, and all other pixels grey.
                                if ((((float)waveform.height * 0.5f) + height) <= y && (((float)waveform.height * 0.5f) - height) >= y)
                                {
                                    waveform.SetPixel(t, y, new Color(1, 0.5f, 0));
                                }
                                else
                                {
                                    waveform.SetPixel(t, y, Color.grey);
                                }
                            }
                        }

                        // Save the texture
                        waveform.Apply();

                        if (GUILayout.Button(new GUIContent("►", "Play Clip"), GUILayout.Width(25), GUILayout.Height(25)))
                        {
                            // The clip is played at the main camera's position through a temporary
                            // source created by PlayClipAtPoint.
                            AudioSource.PlayClipAtPoint(audioClip, Camera.main.transform.position);
                            Event.current.Use();
                        }

                        GUILayout.Box(new GUIContent(
                            " " + audioClip.name,
                            waveform
                        ));
                        // A new texture is built on every draw. Object.Destroy is deferred until
                        // the end of the frame, so the box can still use the texture in this pass
                        // and textures do not pile up over frames.
                        GameObject.Destroy(waveform);
                    }
                    break;
                case "AnimationCurve":
                    {
                        var animationCurve = (AnimationCurve)valueObj;

                        // Create a texture to draw to
                        var graph = new Texture2D(100, 15);

                        // Draw in each pixel
                        for (int t = 0; t < graph.width; t++)
                        {

                            // Work out which pixels along vertical are needed
                            for (int y = 0; y < graph.height; y++)
                            {
                                // The curve is sampled at t / 100 and scaled to the 15-pixel
                                // height. A value of 0.5 gives (int)7.5 = 7, so pixel 7 in that
                                // column is green. Values below 0 or at or above 1 leave the
                                // column entirely black.
                                int pixel_height = (int)(animationCurve.Evaluate((float)t / (float)graph.width) * graph.height);
                                if (pixel_height == y)
                                {
                                    graph.SetPixel(t, y, Color.green);
                                }
                                else
                                {
                                    graph.SetPixel(t, y, Color.black);
                                }
                            }
                        }

                        // Save the texture
                        graph.Apply();

                        GUILayout.Label(new GUIContent(graph));
                        // As with the waveform, the temporary texture is released after it has
                        // been handed to the label.
                        GameObject.Destroy(graph);

                    }
                    break;
                case "Camera":
                    {
                        var valueCamera = (Camera)valueObj;
                        if (GUILayout.Button(new GUIContent(valueCamera.name, "Camera")))
                        {
                            _build.SetSelectedGameObject(valueCamera.gameObject);
                            Event.current.Use();
                        }
                        // The insert button is offered only when the targeted object actually has
                        // a Camera to insert.
                        if (_build.targetedGameObject != null
                            && _build.targetedGameObject.GetComponent<Camera>() != null)
                        {
                            if (GUILayout.Button(new GUIContent("↩", "Insert value"), GUILayout.Width(20), GUILayout.Height(20)))
                            {
                                valueObj = _build.targetedGameObject.GetComponent<Camera>();
                                boolean = true;
                                Event.current.Use();
                            }
                        }
                        break;
                    }
                case "Material":
                    {
                        // The material's color, main texture offset and main texture scale are
                        // assigned directly on the material object. The edit therefore takes
                        // effect even if the caller does not write the value back.
                        var valueMaterial = (Material)valueObj;

                        GUILayout.Label("Shader");
                        GUILayout.Label(valueMaterial.shader.name);
                        GUILayout.EndHorizontal();
                        GUILayout.BeginHorizontal();

                        GUILayout.BeginVertical(GUI.skin.box);

                        GUILayout.BeginHorizontal();
                        GUILayout.Label("Color");

                        DrawFunctions.DrawColor(valueMaterial.color);

                        GUILayout.EndHorizontal();
                        GUILayout.BeginHorizontal();
                        var valueMaterialColor = valueMaterial.color;
                        bool materialChanged = false;

                        if (DrawFunctions.VectorField(ref valueMaterialColor))
                        {
                            valueMaterial.color = valueMaterialColor;
                            materialChanged = true;
                        }

                        GUILayout.EndHorizontal();
                        GUILayout.BeginHorizontal();

                        // The main texture is shown for display only, with its name and a 40 by 20
                        // pixel preview, or "null" when none is set.
                        GUILayout.Label("Texture");
                        if (valueMaterial.mainTexture != null)
                        {
                            GUILayout.BeginHorizontal();
                            GUILayout.Label(valueMaterial.mainTexture.name);
                            GUILayout.Label(valueMaterial.mainTexture, GUILayout.Width(40), GUILayout.Height(20));
                            GUILayout.EndHorizontal();
                        }
                        else
                        {
                            GUILayout.Label("null");
                        }
                        GUILayout.EndHorizontal();


                        //offset
                        GUILayout.Label("Texture Offset");
                        var valueMaterialOffset = valueMaterial.mainTextureOffset;
                        if (DrawFunctions.VectorField(ref valueMaterialOffset))
                        {
                            valueMaterial.mainTextureOffset = valueMaterialOffset;
                            materialChanged = true;
                        }
                        //scale

                        GUILayout.Label("Texture Scale");
                        var valueMaterialScale = valueMaterial.mainTextureScale;
                        if (DrawFunctions.VectorField(ref valueMaterialScale))
                        {
                            valueMaterial.mainTextureScale = valueMaterialScale;
                            materialChanged = true;
                        }

                        if (materialChanged)
                        {
                            valueObj = valueMaterial;
                            boolean = true;
                        }

                        // This closes the box opened for the material. The horizontal row opened
                        // earlier stays open for the caller to end.
                        GUILayout.EndVertical();

                        break;
                    }
                case "List`1":
                    // Generic lists reach DrawList here without a member name. Their expand state
                    // is therefore keyed by the list's hash code.
                    if (DrawList(typeName, ref valueObj))
                    {
                        boolean = true;
                    }
                    break;
                default:
                    // Enums become a popup. GetNames and GetValues both return the members in the
                    // same order, sorted by underlying value, so one index works for both arrays.
                    // For example, for enum {A, B, C} holding B, IndexOf gives 1, "B" is selected,
                    // and index is 1.
                    if (valueObj.GetType().IsEnum)
                    {
                        // The popup is keyed by the member's name. List elements have none and
                        // are keyed by the value's hash, its underlying number, so elements that
                        // hold the same number share one popup state.
                        var key = fieldName ?? valueObj.GetHashCode().ToString();
                        var stringvalues = Enum.GetNames(valueObj.GetType());
                        var objValues = System.Enum.GetValues(valueObj.GetType());

                        var listOfStrings = new List<string>();

                        var selectedString = stringvalues[Array.IndexOf(objValues, valueObj)];

                        int index = 0;
                        for (int i = 0; i < stringvalues.Length; i++)
                        {
                            if (selectedString == stringvalues[i])
                            {
                                index = i;
                            }
                            listOfStrings.Add(stringvalues[i]);
                        }

                        // A Popup object is created once per key and then reused on later frames,
                        // so it can keep its open or closed state across draws.
                        if (!_fieldPopups.ContainsKey(key))
                        {
                            _fieldPopups.Add(key, new Popup());
                        }

                        GUILayout.Label(typeName);
                        // Popup.List takes the current index and returns the chosen one. The enum
                        // value is then looked up at that position in GetValues.
                        index = _fieldPopups[key].List((index), listOfStrings.ToArray(), GUI.skin.box, GUI.skin.label);

                        valueObj = objValues.GetValue(index);
                        // An enum always reports a change, so a writable member has its enum value
                        // written back on every draw, even when the value is the same.
                        boolean = true;
                    }
                    else
                    {
                        // A MonoBehaviour value is shown as a button using Unity's ToString.
                        // Clicking it selects the GameObject that owns the behaviour.
                        if (valueObj is MonoBehaviour)
                        {
                            var monob = (MonoBehaviour)valueObj;
                            if (GUILayout.Button(monob.ToString()))
                            {
                                _build.SetSelectedGameObject(monob.gameObject);
                                Event.current.Use();
                            }
                        }
                        else
                        {
                            // Any other type is shown as its ToString text and cannot be edited.
                            GUILayout.Label(valueString);
                        }

                    }
                    break;
            }

            // After the switch, any Component value gets a further insert button when the targeted
            // object has a component of the same runtime type. The button then swaps in that
            // component.
            if (_build.targetedGameObject != null && valueObj is Component)
            {
                Type type = valueObj.GetType();

                Component comp = _build.targetedGameObject.GetComponent(type);
                if (comp != null)
                {
                    if (GUILayout.Button(new GUIContent("↩", "Insert value"), GUILayout.Width(20), GUILayout.Height(20)))
                    {
                        valueObj = comp;
                        boolean = true;
                        Event.current.Use();
                    }
                }
            }

            return boolean;
        }

        /// <summary>
        /// Draws a IList or array.
        /// </summary>
        /// <param name="typeName">The name of the type of the object. Example IList<string></param>
        /// <param name="valueObj">The object.</param>
        /// <param name="fieldName">Name of the field or property containing the object. Can add detail to problematic cases.</param>
        /// <returns>Returns true if any element or the list is different.</returns>
        private bool DrawList(string typeName, ref object valueObj, string fieldName = null)
        {
            // Returns true only if at least one element was changed through DrawObject. The
            // collection itself is never replaced, resized or reordered here.
            bool boolean = false;
            object callNameObject = valueObj;

            if (fieldName == "sharedMaterials")
            {
                if (_sharedMaterialArrayBuffer != null)
                {
                    callNameObject = _sharedMaterialArrayBuffer;
                }
                else
                {
                    _sharedMaterialArrayBuffer = (Material[])callNameObject;
                }
            }
            if (fieldName == "materials")
            {
                if (_materialArrayBuffer != null)
                {
                    callNameObject = _materialArrayBuffer;
                }
                else
                {
                    _materialArrayBuffer = (Material[])callNameObject;
                }
            }

            // Multi-dimensional arrays cannot be read through the IList indexer. They are returned
            // at once with nothing drawn and no change reported.
            if (valueObj is Array && ((Array)valueObj).Rank > 1)
            {
                return boolean;
            }

            // Everything that reaches this line is an IList: one-dimensional arrays, or the List`1
            // values sent here by DrawObject.
            IList collection = (System.Collections.IList)valueObj;

            // The header is named after the runtime type of the first element. For example, a
            // string array holding "a" shows "IList<String>". An empty collection, or one whose
            // first element is null, shows plain "IList".
            if (collection.Count > 0 && collection[0] != null)
            {
                object firstElement = collection[0];

                var arrayTypeName = $"IList<{firstElement.GetType().Name}>";

                GUILayout.Label(arrayTypeName);
            }
            else
            {
                GUILayout.Label("IList");
            }

            // Expansion state is keyed by the member name when one is given, otherwise by the
            // collection's hash code. For arrays and lists this is the reference hash, so an
            // unnamed collection returned fresh on each read looks new on every frame.
            object expandKey = fieldName != null ? (object)fieldName : valueObj.GetHashCode();
            if (!_fieldExpand.ContainsKey(expandKey))
            {
                _fieldExpand.Add(expandKey, false);
            }

            // The button toggles the stored expand flag and consumes the click. The state stays
            // per key across frames through the _fieldExpand dictionary.
            if (GUILayout.Button(_fieldExpand[expandKey] ? "-" : "+", GUILayout.Width(20)))
            {
                _fieldExpand[expandKey] = !_fieldExpand[expandKey];
                Event.current.Use();
            }


            // The caller's horizontal row is ended here and a new row is started. Size and
            // elements are stacked in a vertical group that is closed below, and the new row is
            // left open for the caller to end.
            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal();
            GUILayout.BeginVertical();
            GUILayout.BeginHorizontal();
            GUILayout.Space(20);
            GUILayout.Label($"Size: {collection.Count}");
            GUILayout.EndHorizontal();

            if (_fieldExpand[expandKey])
            {
                // The collection is only iterated while it is expanded. Each element is drawn on
                // its own row, indented by 20 pixels.
                for (int i = 0; i < collection.Count; i++)
                {
                    GUILayout.BeginHorizontal();
                    GUILayout.Space(20);
                    GUILayout.Label($"Element {i}");
                    if (collection[i] != null)
                    {
                        // Elements are drawn by their runtime type name and without a member name,
                        // so enum elements use the hash key described in DrawObject.
                        var temp = collection[i];
                        if (DrawObject(collection[i].GetType().Name, ref temp))
                        {
                            // The edited value is written into the same collection object. That
                            // same object is then handed back through valueObj so the caller can
                            // assign it to the member.
                            collection[i] = temp;
                            boolean = true;
                        }
                    }
                    else
                        GUILayout.Label("null");
                    GUILayout.EndHorizontal();
                }
            }
            GUILayout.EndVertical();

            if (boolean)
            {
                valueObj = collection;
            }

            return boolean;
        }

        public FieldInfo[] GetFieldNames(Component o)
        {
            // Returns public and non-public, instance and static fields. Private fields declared
            // in base classes are not returned by GetFields, so they never appear in the panel.
            return o.GetType().GetFields(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
        }

        public PropertyInfo[] GetPropertyNames(Component o)
        {
            // Only public properties are returned, both instance and static. Non-public properties
            // are never listed.
            return o.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public);
        }

        /// <summary>
        /// Converts a 32-bit layer mask into layer names. The LayerMask case in DrawObject calls
        /// this with either a LayerMask, converted implicitly to int, or a raw int.
        /// </summary>
        public string[] GetLayers(int mask)
        {
            var list = new List<string>();
            // The special values are handled before the bit loop. A mask of -1, with all bits set,
            // yields "Everything", and a mask of 0 yields "Nothing".
            if (mask == -1)
            {
                list.Add("Everything");
                return list.ToArray();
            }
            else if (mask == 0)
            {
                list.Add("Nothing");
                return list.ToArray();
            }

            for (int i = 0; i < 32; i++)
            {
                var shifted = 1 << i;
                // This test is true exactly when bit i is already set in the mask. For example, a
                // mask of 5 has bits 0 and 2 set and yields the names of layers 0 and 2.
                // LayerToName may return an empty string for layers that have no name.
                if (mask == (mask | shifted))
                {
                    list.Add(LayerMask.LayerToName(i));
                }
            }

            return list.ToArray();
        }
    }
}
