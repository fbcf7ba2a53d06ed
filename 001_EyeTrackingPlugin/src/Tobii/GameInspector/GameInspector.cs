using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Tobii.GameInspector
{
    /// <summary>
    /// Debug Inspector to visualize the Transform hierarchry and Gameobject Components. 
    /// </summary>
    public class GameInspector : MonoBehaviour
    {
        /// <summary>
        /// Separate main camera if set null the tag will be searched.
        /// </summary>
        [Header("Camera")]
        public Camera mainCamera;

        /// <summary>
        /// Delegate to get errors within the GameInspector.
        /// </summary>
        public delegate void OnError(string errorMsg);

        /// <summary>
        /// OnErrorCallbackFunction
        /// </summary>
        [HideInInspector]
        public OnError OnErrorCallback = OnErrorCallbackFunction;

        #region Public Fields

        /// <summary>
        /// Wireframe settings to show BoxColliders and MeshColliders.
        /// </summary>
        [Header("Wireframe")]
        public static Color wireframeColor = Color.cyan;
        /// <summary>
        /// Key to activate/deactivate the GameInspector.
        /// </summary>
        [Header("CommandKeys")]
        public KeyCode openKey = KeyCode.T;
        /// <summary>
        /// Key to activate/deactive raycasts in the gameview.
        /// </summary>
        public KeyCode raycastKey = KeyCode.LeftControl;
        /// <summary>
        /// Key to activate/deactive raycasts on UI elements in the gameview.
        /// </summary>
        public KeyCode rectRaycastKey = KeyCode.LeftShift;
        /// <summary>
        /// Show Rendered Colliders in GameView.
        /// </summary>
        public static bool renderColliders = true;
        /// <summary>
        /// <see langword="true"/> if Gameinspector is open; otherwise, <see langword="false"/>.
        /// </summary>
        [Space(20)]
        public static bool isOpen = false;

        /// <summary>
        /// Hierarchry UI width.
        /// </summary>
        [Header("Size")]
        public float hierarchyWidth = 500;
        /// <summary>
        /// Inspector UI width.
        /// </summary>
        [Header("Size")]
        public float inspectorWidth = 500;

        /// <summary>
        /// Time in seconds how often the transform hierarchy is refreshed.
        /// </summary>
        [Header("RefreshRate")]
        public float waitTime = 1;

        /// <summary>
        /// Resulting tags of hierarchry.
        /// </summary>
        [HideInInspector]
        public HashSet<string> allTags = new HashSet<string>();

        #endregion

        #region Private Fields

        #region UI Controls
        /// <summary>
        /// Caching InspectorHeader for each gameobject to not redraw every GUI.
        /// </summary>
        private Dictionary<GameObject, InspectorHeader> _inspectorHeaders = new Dictionary<GameObject, InspectorHeader>();
        /// <summary>
        /// Caching InspectorTransform for each gameobject to not redraw every GUI.
        /// </summary>
        private Dictionary<Transform, InspectorTransform> _inspectorTransforms = new Dictionary<Transform, InspectorTransform>();
        /// <summary>
        /// Caching InspectorComponent for each gameobject to not redraw every GUI.
        /// </summary>
        private Dictionary<Component, InspectorComponent> _inspectorBuilds = new Dictionary<Component, InspectorComponent>();
        /// <summary>
        /// All expaned entries int he hierarchry to draw only all expanded entries.
        /// </summary>
        private HashSet<Transform> _expandedObjects = new HashSet<Transform>();
        /// <summary>
        /// Scroll view position for the hierarchry.
        /// </summary>
        private Vector2 _hierarchyScrollView = Vector2.zero;
        /// <summary>
        /// Scroll view position for the inspector.
        /// </summary>
        private Vector2 _inspectorScrollView = Vector2.zero;
        /// <summary>
        /// Should refresh the gameobject hierarchry.
        /// </summary>
        private bool _updateTransforms = true;
        /// <summary>
        /// Should scroll to selected GameObject.
        /// </summary>
        private bool _scrollToSelectedGameObject = false;
        /// <summary>
        /// Root game objects and should show.
        /// </summary>
        private HashSet<Transform> _rootObjects = new HashSet<Transform>();
        /// <summary>
        /// GameObject to search reference for.
        /// </summary>
        private GameObject _findReferencesObject;
        /// <summary>
        /// <see cref="MonoBehaviour"/> reference to show in the hierarchry.
        /// </summary>
        private string _findReferencesMonoBehaviourName = string.Empty;
        /// <summary>
        /// Search string to filter for.
        /// </summary>
        private string _searchString = string.Empty;
        /// <summary>
        /// Fitler string to filter for.
        /// </summary>
        private string _filterString = string.Empty;
        /// <summary>
        /// All objects in the hierarchry.
        /// </summary>
        private HashSet<Transform> _allTransforms = new HashSet<Transform>();
        /// <summary>
        /// Deactive objects in the hierarchry.
        /// </summary>
        private HashSet<Transform> _disabledTransforms = new HashSet<Transform>();
        /// <summary>
        /// Visible objects in the hierarchry.
        /// </summary>
        private List<Transform> _visibleObjects = new List<Transform>();
        /// <summary>
        /// Component string in input for adding coponents by reflection.
        /// </summary>
        private string _newComponentName = string.Empty;

        /// <summary>
        /// Current width of game view.
        /// </summary>
        private float ScreenWidth
        {
            get
            {
                return mainCamera != null ? mainCamera.pixelWidth : Screen.width;
            }
        }
        /// <summary>
        /// Current height ot the game view.
        /// </summary>
        private float ScreenHeight
        {
            get
            {
                return mainCamera != null ? mainCamera.pixelHeight : Screen.height;
            }
        }
        #endregion

        /// <summary>
        /// The gameobject instance which holds this debug script.
        /// </summary>
        private static GameInspector _instance;
        /// <summary>
        /// Initialized for release ware GUI available in release builds.
        /// </summary>
        private static bool _initializedForRelease = false;
        /// <summary>
        /// Selected game object to show detail information in inspector.
        /// </summary>
        [HideInInspector]
        public GameObject selectedGameObject;
        /// <summary>
        /// Gameobject which can be used as a copy from buffer.
        /// </summary>
        [HideInInspector]
        public GameObject targetedGameObject;
        /// <summary>
        /// Script which is used to draw bounds.
        /// </summary>
        private ShowBounds _showBoundsScript;
        /// <summary>
        /// GUI Layer to render onto the display.
        /// </summary>
        private GUILayer _guiLayer;
        /// <summary>
        /// All debug variables which should be shown in console.
        /// </summary>
        private static Dictionary<string, object> debugVars = new Dictionary<string, object>();

        #endregion

        /// <summary>
        /// Debug something by showing it the GameInspector.
        /// </summary>
        /// <param name="key">Any key</param>
        /// <param name="var">Any value</param>
        public static void DebugWatch(string key, object var)
        {
            if (!debugVars.ContainsKey(key))
                debugVars.Add(key, var);
            else
                debugVars[key] = var;
        }

        #region Public Methods

        /// <summary>
        /// Gets the instance of the <see cref="GameInspector"/>.
        /// </summary>
        public static GameInspector Instance
        {
            get
            {
                // Creates an instance automatically only after InitInspectorInRelease. Otherwise
                // this returns whatever _instance holds, and nothing shown here ever assigns it,
                // so the result can be null.
                if (_initializedForRelease && (_instance == null))
                {
                    GameObject go = new GameObject("GameInspector");
                    _instance = go.AddComponent<GameInspector>();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Activate GameInspector.
        /// </summary>
        public static GameInspector InitInspector()
        {
            return Instance;
        }
        /// <summary>
        /// Activate GameInspector in release builds.
        /// </summary>
        public static GameInspector InitInspectorInRelease()
        {
            _initializedForRelease = true;
            DebugWatch("Unity", Application.unityVersion);
            return Instance;
        }
        #endregion

        #region Unity Methods

        /// <summary>
        /// Shows the error in the debug watch.
        /// </summary>
        private static void OnErrorCallbackFunction(string errorMsg)
        {
            DebugWatch("InspectorError", errorMsg);
        }

        /// <summary>
        /// Collects all the currently existing transforms and starts the Coroutine to update all the transforms.
        /// </summary>
        void Start()
        {
            SetTransforms();
            StartCoroutine(RefreshTransforms());
        }
        /// <summary>
        /// Gets a value indicating whether [cheat command].
        /// </summary>
        /// <value>
        /// <c>true</c> if [cheat command]; otherwise, <c>false</c>.
        /// </value>
        public static bool CheatCommand 
        { 
            get 
            {
                return Input.GetKey(KeyCode.LeftControl) && Input.GetKey(KeyCode.LeftShift) && Input.GetKeyDown(KeyCode.K);
            } 
        }

        /// <summary>
        /// Draws a line bewteen two points in the game.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end)
        {
            // Goes through Instance, so calling this before release initialisation, with no
            // instance, throws a NullReferenceException.
            if (Instance._showBoundsScript != null)
                Instance._showBoundsScript.DrawLine(start, end, Color.white);
        }

        /// <summary>
        /// Selects and focuses the specifies gameobject.
        /// </summary>
        public void SetSelectedGameObject(GameObject g)
        {
            selectedGameObject = g;
            // GetComponentsInParent includes the object itself, which is skipped. This expands
            // only the ancestors, so the row becomes visible without expanding its own children.
            Transform[] parents = g.GetComponentsInParent<Transform>();
            foreach(var p in parents)
            {
                if(p != g.transform)
                    _expandedObjects.Add(p);
            }
            // The actual scroll happens later, during a Repaint event in ScrollToSelectedButton,
            // once the row's rect is known.
            _scrollToSelectedGameObject = true;
        }

        /// <summary>
        /// Coroutine for refreshing the transforms each waitTime.
        /// </summary>
        IEnumerator RefreshTransforms()
        {
            while (true)
            {
                if (isOpen && _updateTransforms)
                {
                    SetTransforms();
                }
                // WaitForSeconds uses scaled time, so with Time.timeScale at 0 the refresh stops.
                yield return new WaitForSeconds(waitTime);
            }
        }

        /// <summary>
        /// Hides or gets all transforms and detects the tags.
        /// </summary>
        public void SetTransforms()
        {
            // Replaces the whole set from FindObjectsOfType, which returns only active objects, so
            // a transform deactivated since the last refresh drops out of search results until it
            // becomes active again.
            _allTransforms = GetAllObjectsFromScene();
            foreach (Transform t in _allTransforms)
            {
                try
                {
                    // Reading the tag can throw a UnityException; such a transform is skipped for
                    // tag collection but still takes part in the root bookkeeping below.
                    if (!allTags.Contains(t.tag))
                        allTags.Add(t.tag);
                }
                catch (UnityException) { }

                // Root status is re-evaluated on every refresh: a transform that gained a parent
                // since the last pass is removed from the roots, while one that became a root is
                // added. Destroyed roots are not removed here but in ShowRootObjects.
                if (t.parent == null)
                    _rootObjects.Add(t);
                else if (_rootObjects.Contains(t))
                    _rootObjects.Remove(t);
            }
        }
        /// <summary>
        /// Gets all transforms from scene.
        /// </summary>
        public HashSet<Transform> GetAllObjectsFromScene()
        {
            return new HashSet<Transform>(FindObjectsOfType<Transform>());
        }

        /// <summary>
        /// Handles scrolling in the inspector.
        /// Selects the object with raycast.
        /// Handles opening and closing of GameInspector.
        /// </summary>
        void Update()
        {
            // The toggle fires on key release while Ctrl+Shift are held, and only when no IMGUI
            // control has focus, so typing the key into a text field does not close the overlay.
            if (Input.GetKey(KeyCode.LeftControl) && Input.GetKey(KeyCode.LeftShift) && Input.GetKeyUp(openKey) && GUI.GetNameOfFocusedControl() == string.Empty)
            {
                isOpen = !isOpen;
            }

            if (mainCamera == null)
                mainCamera = Camera.main;

            if (mainCamera != null)
            {
                // ShowBounds is added once to the camera object. After that it just receives the
                // current selection every frame, which may be null.
                if (renderColliders && _showBoundsScript == null)
                    _showBoundsScript = mainCamera.gameObject.AddComponent<ShowBounds>();
                
                if(_showBoundsScript != null)
                    _showBoundsScript.BoundsObject = selectedGameObject;
            }

            if (_guiLayer == null && mainCamera != null)
            {
                _guiLayer = mainCamera.GetComponent<GUILayer>();
                if(_guiLayer == null)
                   _guiLayer = mainCamera.gameObject.AddComponent<GUILayer>();
            }

            if (mainCamera != null)
            {
                HandleRayCast();
            }

            // Raycast picking above still works while the overlay is closed; only keyboard
            // navigation needs it open.
            if (!isOpen) return;

            HandleScrolling();
        }
        /// <summary>
        /// Does a raycast in world space or recttransform space.
        /// </summary>
        private void HandleRayCast()
        {
            if (Input.GetKey(raycastKey) && Input.GetMouseButtonDown(0))
            {
                if (Input.GetKey(rectRaycastKey))
                {
                    // Every RectTransform under the pointer is selected in turn, so the last one
                    // enumerated wins. That is usually a deeper child, not necessarily the topmost
                    // drawn.
                    var canvases = GameObject.FindObjectsOfType<Canvas>();
                    foreach (var c in canvases)
                    {
                        var rectTransforms = c.GetComponentsInChildren<RectTransform>();
                        foreach (var rt in rectTransforms)
                        {
                            if (rt.transform != c.transform)
                            {
                                // Screen-space overlay canvases need a null camera for the point
                                // test; other render modes use the canvas's worldCamera.
                                Camera cam = c.renderMode != RenderMode.ScreenSpaceOverlay ? c.worldCamera : null;
                                if (RectTransformUtility.RectangleContainsScreenPoint(rt, Input.mousePosition, cam))
                                    SetSelectedGameObject(rt.gameObject);
                            }
                        }
                    }
                }
                else
                {
                    Ray ray = mainCamera.ScreenPointToRay(Input.mousePosition);
                    RaycastHit hit;
                    if (Physics.Raycast(ray, out hit))
                    {

                        SetSelectedGameObject(hit.collider.gameObject);
                    }
                }
            }
        }

        /// <summary>
        /// Handles the keystrokes fro scrolling in the inspector.
        /// </summary>
        private void HandleScrolling()
        {
            //Key Command Scrolling
            if (Input.GetKey(KeyCode.LeftControl) && Input.GetKey(KeyCode.LeftShift))
            {
                bool upKey = Input.GetKeyUp(KeyCode.UpArrow);
                bool downKey = Input.GetKeyUp(KeyCode.DownArrow);
                bool leftKey = Input.GetKeyUp(KeyCode.LeftArrow);
                bool rightKey = Input.GetKeyUp(KeyCode.RightArrow);

                if (upKey || downKey)
                {
                    if (selectedGameObject == null)
                    {
                        if (_visibleObjects.Count > 0)
                            SetSelectedGameObject(_visibleObjects[0].gameObject);
                    }
                    else if (_visibleObjects.Contains(selectedGameObject.transform))
                    {
                        // _visibleObjects holds the rows drawn in the last OnGUI pass, so
                        // navigation follows what is on screen, clamped at both ends.
                        int index = _visibleObjects.IndexOf(selectedGameObject.transform);

                        if (upKey && index > 0)
                            index--;
                        if (downKey && index < _visibleObjects.Count - 1)
                            index++;
                        SetSelectedGameObject(_visibleObjects[index].gameObject);
                    }
                }
                if (selectedGameObject != null)
                {
                    if (leftKey && _expandedObjects.Contains(selectedGameObject.transform))
                    {
                        _expandedObjects.Remove(selectedGameObject.transform);
                    }
                    if (rightKey)
                    {
                        _expandedObjects.Add(selectedGameObject.transform);
                    }
                }
            }
        }

        /// <summary>
        /// Unity GUI rendering function.
        /// </summary>
        void OnGUI()
        {
            // The debug-watch list draws even while the overlay is closed.
            InitGUISkin();
            ShowDebugVars();

            if (!isOpen) return;

            try
            {
                ShowObjectBuffer();

                //---------------------------------------
                //Hierarchry
                //---------------------------------------
                GUILayout.BeginArea(new Rect(0, 0, hierarchyWidth, ScreenHeight - 20), "", GUI.skin.box);

                ShowHierarchyHeader();

                ShowHierarchyContent();

                GUILayout.EndArea();
                //---------------------------------------
                //Inspector
                //---------------------------------------
                GUILayout.BeginArea(new Rect(ScreenWidth - inspectorWidth, 0, inspectorWidth, ScreenHeight), "", GUI.skin.box);
                if (selectedGameObject != null)
                {
                    GUILayout.BeginVertical();

                    ShowInspectorHeader();

                    ShowInspectorTransform();

                    _inspectorScrollView = GUILayout.BeginScrollView(_inspectorScrollView);
                    // Components are fetched every frame, while their inspector UI is cached per
                    // component in _inspectorBuilds, so newly added components appear immediately.
                    Component[] components = selectedGameObject.GetComponents<Component>();
                    try
                    {
                        ShowInspectorComponents(components);

                        ShowAddComponentInput();
                    }
                    catch (Exception ex)
                    {
                        if (OnErrorCallback != null)
                            OnErrorCallback("ForeachComponentError: " + ex.ToString());
                    }
                    GUILayout.EndScrollView();

                    GUILayout.EndVertical();
                }
                GUILayout.EndArea();

                ShowTooltip();
            }
            catch(Exception ex)
            {
                if (OnErrorCallback != null)
                    OnErrorCallback("OnGUIError: " + ex.ToString());
            }
        }

        #endregion

        /// <summary>
        /// Inits GUI Skin.
        /// </summary>
        private static void InitGUISkin()
        {
            GUI.skin.label.alignment = TextAnchor.UpperLeft;
            GUI.skin.box.alignment = TextAnchor.UpperLeft;
            GUI.skin.button.alignment = TextAnchor.UpperLeft;
            GUI.skin.textField.alignment = TextAnchor.UpperLeft;
        }

        /// <summary>
        /// Show tooltip if available in GUI.
        /// </summary>
        private void ShowTooltip()
        {
            if (GUI.tooltip != string.Empty)
            {
                Vector2 calculatedRectSize = GUI.skin.box.CalcSize(new GUIContent(GUI.tooltip));

                float xPos = Input.mousePosition.x;
                if (xPos + calculatedRectSize.x > ScreenWidth)
                {
                    xPos = ScreenWidth - calculatedRectSize.x;
                }
                GUI.Box(new Rect(xPos, ScreenHeight - Input.mousePosition.y + 20, calculatedRectSize.x, calculatedRectSize.y), GUI.tooltip);
            }
        }

        /// <summary>
        /// Section for extra component.
        /// </summary>
        private void ShowAddComponentInput()
        {
            GUILayout.FlexibleSpace();
            GUILayout.BeginHorizontal();

            _newComponentName = GUILayout.TextField(_newComponentName);
            // The null check comes after the Button call so the button is always laid out.
            // Skipping it would break IMGUI's layout and repaint pass pairing.
            if (GUILayout.Button(new GUIContent("Add Component", "Add a new component to gameobject"), GUILayout.Width(GUI.skin.button.CalcSize(new GUIContent("Add Component", "Add a new component to gameobject")).x)) && selectedGameObject != null)
            {
                try
                {
                    // Type.GetType needs a name resolvable from this assembly or an
                    // assembly-qualified name. Otherwise it returns null, AddComponent throws, and
                    // the text is kept for correction.
                    selectedGameObject.AddComponent(Type.GetType(_newComponentName));
                    _newComponentName = string.Empty;
                }
                catch (Exception ex)
                {
                    if (OnErrorCallback != null)
                        OnErrorCallback("AddComponentError: " + ex.ToString());
                }
                // Consumes the click so controls drawn later in the same event do not also react
                // to it.
                Event.current.Use();
            }

            GUILayout.EndHorizontal();
        }

        /// <summary>
        /// Insepects each <see cref="Component"/> of the selected <see cref="GameObject"/> and draw its inspector GUI.
        /// </summary>
        private void ShowInspectorComponents(Component[] components)
        {
            foreach (Component component in components)
            {
                //do not inspect transform as its already handled extra
                if (component == null || component is Transform)
                    continue;

                //prevent rebuilding of ui data
                if (!_inspectorBuilds.ContainsKey(component))
                    _inspectorBuilds.Add(component, new InspectorComponent(this, component));

                if (component is MonoBehaviour)
                {
                    //draw continuous component object
                    _inspectorBuilds[component].ShowBehaviour();
                }
                else
                {
                    //draw continuous component object
                    _inspectorBuilds[component].ShowComponent();
                }
            }
        }

        /// <summary>
        /// Insepects the <see cref="Transform"/> of the selected <see cref="GameObject"/> and draws its inspector GUI.
        /// </summary>
        private void ShowInspectorTransform()
        {
            if (!_inspectorTransforms.ContainsKey(selectedGameObject.transform))
                _inspectorTransforms.Add(selectedGameObject.transform, new InspectorTransform(selectedGameObject.transform));

            _inspectorTransforms[selectedGameObject.transform].Show(this);
        }

        /// <summary>
        /// Insepects the <see cref="GameObject"/> meta data and draws its inspector GUI.
        /// </summary>
        private void ShowInspectorHeader()
        {
            if (!_inspectorHeaders.ContainsKey(selectedGameObject))
                _inspectorHeaders.Add(selectedGameObject, new InspectorHeader(selectedGameObject));

            _inspectorHeaders[selectedGameObject].Show(this);
        }

        /// <summary>
        /// Shows all the whole hierarchry in one section.
        /// </summary>
        private void ShowHierarchyContent()
        {
            GUILayout.BeginHorizontal();
            // Cleared before drawing and refilled by RenderGameObjectButton, so it always reflects
            // the current frame's row order.
            _visibleObjects.Clear();
            _findReferencesMonoBehaviourName = string.Empty;

            // Searching ignores the expanded state and lists matches flat. Without a search string
            // or reference target, the tree of roots is shown.
            _hierarchyScrollView = GUILayout.BeginScrollView(_hierarchyScrollView);

            //show searched hierarchry or full hierarchry
            if (_searchString == string.Empty && _findReferencesObject == null)
                ShowRootObjects();
            else
                SearchTransforms();

            GUILayout.EndScrollView();
            GUILayout.EndHorizontal();
        }

        /// <summary>
        /// Search method to show a filtered hierarchry.
        /// </summary>
        private void SearchTransforms()
        {
            // Destroyed transforms compare equal to null through Unity's overloaded operator, so
            // they are pruned before any member access.
            _allTransforms.RemoveWhere(t => t == null);

            //clear path by shown filter
            if (_filterString != string.Empty)
                _allTransforms.RemoveWhere(t => t.name.Contains(_filterString));

            try
            {
                // Collects non-matching transforms, which are removed after the loop. A HashSet
                // cannot be modified while it is being enumerated.
                HashSet<Transform> allTransformsForStandardSearch = new HashSet<Transform>();
                foreach (Transform t in _allTransforms)
                {
                    if (t == null)
                        continue;

                    bool isMatch = false;

                    //unity default search
                    if(_searchString != string.Empty)
                        isMatch = t.name.ToLower().StartsWith(_searchString.ToLower()) || SearchTransformComponents(t);

                    //deep search for current GameObject references to other objects
                    if (selectedGameObject != null && _findReferencesObject != null && t.GetInstanceID() != transform.GetInstanceID())
                        isMatch = FindReferences(t, isMatch);

                    if (isMatch)
                    {
                        GUILayout.BeginHorizontal();
                        RenderGameObjectButton(t);
                        GUILayout.EndHorizontal();
                    }
                    else
                        allTransformsForStandardSearch.Add(t);
                }
                // Each search frame narrows _allTransforms to the current matches. Typing a longer
                // search keeps narrowing it, and a broader search shows nothing new until the next
                // refresh or a press of Clear.
                foreach(var t in allTransformsForStandardSearch)
                    _allTransforms.Remove(t);
            }
            catch(Exception ex)
            {
                if (OnErrorCallback != null)
                    OnErrorCallback("ForeachSearchError: " + ex.ToString());
            }
        }
        /// <summary>
        /// Searches references in <see cref="GameObject"/>.
        /// </summary>
        private bool FindReferences(Transform t, bool isMatch)
        {
            if (t == null || _findReferencesObject == null)
                return isMatch;
            //all components
            MonoBehaviour[] components = t.GetComponents<MonoBehaviour>();
            foreach (MonoBehaviour c in components)
            {
                if (c == null)
                    continue;
                // Set for every MonoBehaviour visited, so the label shows the last component
                // checked. That is the matching one when a match breaks out of the loop.
                // ShowHierarchyContent resets it every frame.
                _findReferencesMonoBehaviourName = c.GetType().Name;

                //all variables
                FieldInfo[] fields = c.GetType().GetFields(BindingFlags.Static | BindingFlags.FlattenHierarchy | BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                foreach (FieldInfo f in fields)
                {
                    //check private and public members
                    bool isSerializedField = false;
                    foreach (var item in f.GetCustomAttributes(false))
                    {
                        if (item is SerializeField)
                        {
                            isSerializedField = true;
                            break;
                        }
                    }
                    // Only fields Unity would serialize are compared: public fields or ones marked
                    // [SerializeField]. Other private fields are skipped even though they are
                    // fetched.
                    if (f.IsPublic || isSerializedField)
                    {
                        // Matches by the simple type name, so any type named Transform, GameObject
                        // or Camera from another namespace hits these branches. Derived types,
                        // such as RectTransform, do not.
                        switch (f.FieldType.Name)
                        {
                            case "Transform":
                                Transform fieldTransformValue = (Transform)f.GetValue(c);
                                // The null-conditional yields a null int, which never equals the
                                // target's id, so empty fields never match. This relies on C#
                                // null, not Unity's fake-null, for destroyed objects.
                                if (fieldTransformValue?.GetInstanceID() == _findReferencesObject.transform.GetInstanceID())
                                    isMatch = true;
                                break;
                            case "GameObject":
                                GameObject fieldGameObjectValue = (GameObject)f.GetValue(c);
                                if (fieldGameObjectValue?.GetInstanceID() == _findReferencesObject.GetInstanceID())
                                    isMatch = true;
                                break;
                            case "Camera":
                                Camera fieldHomeCameraValue = (Camera)f.GetValue(c);
                                // If the target has no Camera, the right side is null. A null
                                // field is skipped so it never counts as a match.
                                if (fieldHomeCameraValue != null && fieldHomeCameraValue.GetInstanceID() == _findReferencesObject.GetComponent<Camera>()?.GetInstanceID())
                                    isMatch = true;
                                break;
                            default:
                                break;
                        }
                    }
                    if (isMatch)
                        break;
                }

                //all properties
                PropertyInfo[] properties = c.GetType().GetProperties(BindingFlags.Static | BindingFlags.FlattenHierarchy | BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                foreach (PropertyInfo p in properties)
                {
                    // Only parameterless properties with a public getter are read. Calling a
                    // getter runs arbitrary component code, and a throw from it aborts the whole
                    // search loop through the caller's catch.
                    if (p.CanRead && p.GetGetMethod(true) != null && p.GetGetMethod(true).IsPublic && p.GetIndexParameters().Length == 0)
                    {
                        switch (p.PropertyType.Name)
                        {
                            case "Transform":
                                Transform fieldTransformValue = (Transform)p.GetValue(c, null);
                                if (fieldTransformValue?.GetInstanceID() == _findReferencesObject.transform.GetInstanceID())
                                    isMatch = true;
                                break;
                            case "GameObject":
                                GameObject fieldGameObjectValue = (GameObject)p.GetValue(c, null);
                                if (fieldGameObjectValue?.GetInstanceID() == _findReferencesObject.GetInstanceID())
                                    isMatch = true;
                                break;
                            case "Camera":
                                Camera fieldHomeCameraValue = (Camera)p.GetValue(c, null);
                                if (fieldHomeCameraValue != null && fieldHomeCameraValue.GetInstanceID() == _findReferencesObject.GetComponent<Camera>()?.GetInstanceID())
                                    isMatch = true;
                                break;
                            default:
                                break;
                        }
                    }
                    if (isMatch)
                        break;
                }
                if (isMatch)
                    break;
            }
            return isMatch;
        }
        /// <summary>
        /// Searches the whole hierarchry for matches with a componenet.
        /// </summary>
        private bool SearchTransformComponents(Transform t)
        {
            if (t == null) return false;
            //all components
            Component[] components = t.GetComponents<Component>();
            foreach (Component c in components)
            {
                if (c == null) continue;
                // Case-insensitive prefix match on the component type name, e.g. "rig" matches
                // Rigidbody. Otherwise the component's public string fields are checked with the
                // same prefix rule.
                if (c.GetType().Name.ToLower().StartsWith(_searchString.ToLower()))
                {
                    return true;
                }
                else
                {
                    //all variables
                    try
                    {
                        FieldInfo[] fields = c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public);
                        foreach (FieldInfo f in fields)
                        {
                            if (f.FieldType.Name == "String")
                            {
                                string value = (string)f.GetValue(c);
                                if (value != null && value.ToLower().StartsWith(_searchString.ToLower()))
                                    return true;
                            }
                        }
                    }
                    catch(Exception ex)
                    {
                        if (OnErrorCallback != null)
                            OnErrorCallback("ForeachSearchComponentsError: " + ex.ToString());
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Shows all root gameobjects or the filtered gameojects.
        /// </summary>
        private void ShowRootObjects()
        {
            //clear removed objects from GameObject list
            _rootObjects.RemoveWhere(g => g == null);

            //check filter
            if (_filterString != string.Empty)
                _rootObjects.RemoveWhere(g => g.name.Contains(_filterString));

            // Iteration order of the HashSet is not the scene order.
            foreach (Transform t in _rootObjects)
            {
                ShowObject(t);
            }
        }

        /// <summary>
        /// Shows the header for all hierarchry functionality.
        /// </summary>
        private void ShowHierarchyHeader()
        {
            //---------------------------------------
            //SEARCH Controll
            //---------------------------------------
            GUILayout.BeginHorizontal(GUI.skin.box);

            DrawFunctions.Textfield(ref _searchString);

            if (GUILayout.Button("Clear", GUILayout.Width(GUI.skin.button.CalcSize(new GUIContent("Clear")).x)))
            {
                // Ending a reference search turns automatic refresh back on, since Find References
                // switched it off to keep the result set stable.
                if (_findReferencesObject != null)
                    _updateTransforms = true;

                _searchString = string.Empty;
                _findReferencesObject = null;
                SetTransforms();
                Event.current.Use();
            }

            DrawFunctions.DrawTitle(" | ", true);

            if (GUILayout.Button("Find References", GUILayout.Width(GUI.skin.button.CalcSize(new GUIContent("Find References")).x)))
            {
                _findReferencesObject = selectedGameObject;
                // Refresh is paused so the periodic SetTransforms does not refill the narrowed
                // search set while references are shown.
                _updateTransforms = false;
                Event.current.Use();
            }
            GUILayout.EndHorizontal();
            //---------------------------------------
            #region Filter and Switches
            //---------------------------------------
            //Filter and Switches
            //---------------------------------------
            GUILayout.BeginHorizontal();

            DrawFunctions.DrawTitle("Filter: ", true);
            DrawFunctions.Textfield(ref _filterString);

            DrawFunctions.DrawTitle(" | ", true);


            string useString = !_updateTransforms ? "Start updating" : "Stop updating";

            if (GUILayout.Button(useString, GUILayout.Width(GUI.skin.button.CalcSize(new GUIContent(useString)).x)))
            {
                _updateTransforms = !_updateTransforms;
                Event.current.Use();
            }
            GUILayout.EndHorizontal();
            #endregion
            //---------------------------------------
        }

        /// <summary>
        /// One GameObject which can be transfered to the inspector so it can be analyzed.
        /// </summary>
        private void ShowObjectBuffer()
        {
            if (targetedGameObject != null)
            {
                GUI.Box(new Rect(hierarchyWidth + 5, 0, 200, 50), "Objectbuffer");
                if (GUI.Button(new Rect(hierarchyWidth + 20, 25, 150, 20), targetedGameObject.name))
                {
                    SetSelectedGameObject(targetedGameObject);
                }
            }
        }

        /// <summary>
        /// Logic part for creating a logs from <see cref="DebugWatch(string, object)"/>
        /// </summary>
        private void ShowDebugVars()
        {
            //add top margin to not cover other GUI's
            if (debugVars.Count > 0)
            {
                // Positioned between the two panels when open, and pushed down 52 pixels below the
                // object buffer box, which is 50 high, when that box is shown.
                GUILayout.BeginArea(new Rect(isOpen ? hierarchyWidth + 5 : 0, (isOpen && targetedGameObject != null) ? 52 : 0, ScreenWidth - (isOpen ? hierarchyWidth + inspectorWidth : 0) - 10, ScreenHeight - ((isOpen && targetedGameObject != null) ? 52 : 0)), "", GUI.skin.label);

                DrawFunctions.DrawTitle("DebugWatch");
                foreach (KeyValuePair<string, object> keyValue in debugVars)
                {
                    GUILayout.BeginHorizontal();
                    DrawFunctions.DrawTitle(keyValue.Key + ": ", true);

                    if (keyValue.Value is Texture2D)
                    {
                        GUILayout.Box((Texture2D)keyValue.Value, GUILayout.Width(GUI.skin.box.CalcSize(new GUIContent((Texture2D)keyValue.Value)).x), GUILayout.Height(GUI.skin.box.CalcSize(new GUIContent((Texture2D)keyValue.Value)).y));
                    }
                    else
                    {
                        string value = keyValue.Value != null ? keyValue.Value.ToString() : "null";
                        GUILayout.Box(value, GUILayout.Width(GUI.skin.box.CalcSize(new GUIContent(value)).x));
                    }

                    GUILayout.EndHorizontal();
                }

                GUILayout.EndArea();
            }
        }

        /// <summary>
        /// Renters one or more additional Gameobjects for the UI.
        /// </summary>
        private void RenderGameObjectButton(Transform t)
        {
            if (t == null)
                return;

            SetGameObjectButtonColor(t);

            if (GUILayout.Button(t.name + (_findReferencesMonoBehaviourName != string.Empty ? " (" + _findReferencesMonoBehaviourName + ")" : ""), GUILayout.Height(20)))
            {
                SetSelectedGameObject(t.gameObject);
                Event.current.Use();
            }

            ScrollToSelectedButton(t);

            // Stores the object in the buffer shown by ShowObjectBuffer; it does not copy it.
            if (GUILayout.Button(new GUIContent("↱", "Copy value"), GUILayout.Width(20), GUILayout.Height(20)))
            {
                targetedGameObject = t.gameObject;
                Event.current.Use();
            }

            _visibleObjects.Add(t);

            // Resets the colour set by SetGameObjectButtonColor so later GUI is not tinted.
            GUI.contentColor = Color.white;
        }

        /// <summary>
        /// Scrolls to selected selected Gameobject if they are equal.
        /// </summary>
        private void ScrollToSelectedButton(Transform t)
        {
            if (t == null)
                return;

            // GetLastRect is meaningful only in Repaint after layout. The row is centred by
            // scrolling to its y minus half the screen height; for example, a row at 900 on a
            // 600-high screen scrolls to 600.
            if (Event.current.type == EventType.Repaint && t.gameObject == selectedGameObject && _scrollToSelectedGameObject)
            {
                //focus to entry location
                Rect entryRect = GUILayoutUtility.GetLastRect();
                // Negative results are clamped by the scroll view itself.
                _hierarchyScrollView.y = entryRect.y - ScreenHeight / 2;
                _scrollToSelectedGameObject = false;
            }
        }

        /// <summary>
        /// Set GUI color in hierarchry depending on GameObject type.
        /// </summary>
        private void SetGameObjectButtonColor(Transform t)
        {
            if (t == null)
                return;

            if (t.gameObject == selectedGameObject)
            {
                // Inactive objects use a dimmed version of their category colour. The selection
                // colour takes priority over the component-based colours.
                GUI.contentColor = t.gameObject.activeInHierarchy ? Color.yellow : new Color(0.5f, 0.5f, 0);
            }
            else if (t.gameObject.GetComponent<Canvas>() != null)
            {
                GUI.contentColor = t.gameObject.activeInHierarchy ? new Color(0.35f, 1f, 0.35f) : new Color(0.5f, 0.75f, 0.5f);
            }
            else if (t.gameObject.GetComponent<Camera>() != null)
            {
                GUI.contentColor = t.gameObject.activeInHierarchy ? new Color(0.35f, 0.35f, 1f) : new Color(0.5f, 0.5f, 0.75f);
            }
            else if (t.gameObject.GetComponent<CharacterController>() != null)
            {
                GUI.contentColor = t.gameObject.activeInHierarchy ? new Color(1f, 0.35f, 0.35f) : new Color(0.75f, 0.5f, 0.5f);
            }
            else
            {
                GUI.contentColor = t.gameObject.activeInHierarchy ? Color.white : Color.grey;
            }
        }

        /// <summary>
        /// Shows the game objects.
        /// </summary>
        private void ShowObject(Transform parent)
        {
            if (parent == null)
                return;

            // Only transforms with children get an expand button. Leaf rows have no indent button,
            // so they are not aligned with parent rows at the same level.
            if (parent.childCount > 0)
            {
                GUILayout.BeginHorizontal();
                GUI.backgroundColor = Color.white;

                HandleShowExpandedObject(parent);

                RenderGameObjectButton(parent);

                GUILayout.EndHorizontal();

                if (IsEntryOpen(parent))
                {
                    ShowObjectChildren(parent);
                }
            }
            else
            {
                GUILayout.BeginHorizontal();

                RenderGameObjectButton(parent);

                GUILayout.EndHorizontal();
            }
        }

        /// <summary>
        /// Uses recrusive method to show all childs
        /// </summary>
        private void ShowObjectChildren(Transform parent)
        {
            if (parent == null)
                return;

            GUILayout.BeginHorizontal();
            GUILayout.Space(20);
            GUILayout.BeginVertical();

            // Recurses through expanded children by enumerating the live Transform, so children
            // added or removed appear without a refresh.
            foreach (Transform t in parent)
            {
                ShowObject(t);
            }
            GUILayout.EndVertical();
            GUILayout.EndHorizontal();
        }

        /// <summary>
        /// Expand and collapse hierarchry.
        /// </summary>
        private void HandleShowExpandedObject(Transform parent)
        {
            if (parent == null)
                return;

            if (GUILayout.Button(IsEntryOpen(parent) ? "-" : "+", GUILayout.Width(20), GUILayout.Height(20)))
            {
                if (!_expandedObjects.Contains(parent))
                {
                    _expandedObjects.Add(parent);
                }
                else if (_expandedObjects.Contains(parent))
                {
                    _expandedObjects.Remove(parent);
                }
                Event.current.Use();
            }
        }

        /// <summary>
        /// Determines whether [is entry open] [the specified parent].
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <returns>
        ///   <c>true</c> if [is entry open] [the specified parent]; otherwise, <c>false</c>.
        /// </returns>
        private bool IsEntryOpen(Transform parent)
        {
            if (parent == null)
                return false;
            return _expandedObjects.Contains(parent);
        }
    }
}
