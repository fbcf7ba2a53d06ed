/*
 * Draws an immediate-mode header for one GameObject, fixed at construction, inside a boxed group.
 * The header shows the object's hierarchy path and lets the user toggle active and static, rename
 * it, destroy it, and pick its tag and layer from popups. Each Show call redraws from current
 * values and writes back what changed. Show adds the object's tag to the caller's shared allTags
 * list, so tags seen on earlier objects stay selectable.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Tobii.GameInspector
{
    public class InspectorHeader
    {
        private GameObject _gameObject;

        /// <summary>
        /// Each popup is kept per header and given the current index on every Show; its returned
        /// index is taken as the selection.
        /// </summary>
        private Popup _layerPopup = new Popup();
        private Popup _tagPopup = new Popup();

        public InspectorHeader(GameObject obj)
        {
            _gameObject = obj;
        }

        public void Show(GameInspector build)
        {
            GUILayout.BeginVertical(GUI.skin.box);

            GUILayout.BeginHorizontal();
            DrawFunctions.DrawTitle("Path: ", true);
            GUILayout.Box(GetGameObjectPath(_gameObject));
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            var active = _gameObject.activeInHierarchy;
            // The toggle shows activeInHierarchy, and a returned value that differs means a click,
            // so the object's own active flag is flipped.
            if (GUILayout.Toggle(active, "", GUILayout.Width(20)) != active)
                _gameObject.SetActive(!active);
            DrawFunctions.DrawTitle("Name: ", true);

            var text = _gameObject.name;
            if (DrawFunctions.Textfield(ref text))
                _gameObject.name = text;

            var stat = _gameObject.isStatic;
            if (GUILayout.Toggle(_gameObject.isStatic, "Static", GUILayout.Width(60)) != stat)
                _gameObject.isStatic = !stat;
            GUI.contentColor = GUI.backgroundColor = Color.red;
            if (GUILayout.Button("X", GUILayout.Width(GUI.skin.button.CalcSize(new GUIContent("X")).x)))
            {
                // Unity defers Destroy to the end of the frame, so the tag and layer rows below
                // still read the object during this call.
                UnityEngine.Object.Destroy(_gameObject);
                Event.current.Use();
            }
            // Resets both colours to white so only the X button is drawn red.
            GUI.contentColor = GUI.backgroundColor = Color.white;

            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            DrawFunctions.DrawTitle("Tag: ", true);
            var tags = new List<string>();
            var curTag = 0;

            // With the tag ensured in the list, the loop always finds a match: allTags [Untagged,
            // Player] and tag Player give curTag 1.
            if (!build.allTags.Contains(_gameObject.tag))
                build.allTags.Add(_gameObject.tag);

            foreach (var i in build.allTags)
            {
                if (_gameObject.CompareTag(i))
                    curTag = tags.Count;
                tags.Add(i);
            }

            // The chosen tag is written back every call, even when the selection is unchanged.
            _gameObject.tag = tags[_tagPopup.List(curTag, tags.ToArray(), GUI.skin.box, GUI.skin.label)];

            DrawFunctions.DrawTitle("Layer:", true);

            var layers = new List<string>();
            // Beyond every popup entry until the object's layer is found, so an unnamed layer shows
            // no entry and a click on the first one still counts as a change.
            var curLay = 32;

            // Only named layers enter the popup, so popup indices differ from layer numbers: if
            // layers 0, 1, 2 and 4 are named and the object is on layer 4, curLay is 3.
            for (var i = 0; i < 32; i++)
            {
                if (LayerMask.LayerToName(i) != string.Empty)
                {
                    if (i == _gameObject.layer)
                        curLay = layers.Count;
                    layers.Add(LayerMask.LayerToName(i));
                }
            }

            var selLay = _layerPopup.List(curLay, layers.ToArray(), GUI.skin.box, GUI.skin.label);
            if (selLay != curLay)
                _gameObject.layer = LayerMask.NameToLayer(layers[selLay]);

            GUILayout.EndHorizontal();

            GUILayout.EndVertical();
        }

        public static string GetGameObjectPath(GameObject obj)
        {
            if (obj == null) return "null";

            var name = "/" + obj.name;

            // Walks up through the parents and prepends each name, so Child under Parent under
            // Root gives /Root/Parent/Child.
            while (obj.transform.parent != null)
            {
                obj = obj.transform.parent.gameObject;
                name = "/" + obj.name + name;
            }

            return name;
        }
    }
}
