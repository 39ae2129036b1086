/*
 * Creates and tracks one image builder per NGUI widget and ties widget lifetimes to a stack of
 * open dialogs and a stack of open popups. Build replaces any builder already held for a widget,
 * picks a builder type from the widget's class, copies in the fallback atlas, sprite and texture,
 * and starts the load. HandyBuild also files the widget under the topmost dialog or popup that is
 * its ancestor. Unregister of that UI name can then release the builders of all its widgets
 * together. Register and Unregister must be paired in stack order for each UI type.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
/// <summary>
/// Resource Factory, used to manage all 
/// </summary>
public class BuilderFactory : MonoBehaviour
{
    //默认的reloading图片
    public UIAtlas MissingAtlas;
    public string MissingSpriteName = "missingSprite";
    public Texture MissingTexture;


    public enum UIType
    {
        dialog,
        popup
    }

    /// <summary>
    /// Registering the same name twice pushes it again but keeps the existing widget list.
    /// </summary>
    internal void Register(string uiname, UIType type)
    {
        Stack<string> stack = null;
        Dictionary<string, List<UIWidget>> dic = null;
        if (type == UIType.dialog)
        {
            stack = dialogstack;
            dic = dialogwidgetcollection;
        }
        else 
        {
            stack = popupstack;
            dic = popupwidgetcollection;
        }
        stack.Push(uiname);
        if (!dic.ContainsKey(uiname))
        {
            dic.Add(uiname, new List<UIWidget>());
        }
    }

    internal void Unregister(string uiname, UIType type)
    {
        Stack<string> stack = null;
        Dictionary<string, List<UIWidget>> dic = null;
        if (type == UIType.dialog)
        {
            stack = dialogstack;
            dic = dialogwidgetcollection;
        }
        else
        {
            stack = popupstack;
            dic = popupwidgetcollection;
        }

        // The top entry is popped before the names are compared. On a mismatch it is still removed
        // from the stack, its widget list is left in place, and only a warning is logged.
        string name = stack.Pop();
        if (name == uiname)
        {
            List<UIWidget> lst = null;
            bool sts = dic.TryGetValue(name, out lst);
            if (sts)
            {
                foreach (var item in lst)
                {
                    Release(item);
                }
                lst.Clear();
                dic.Remove(name);
            }
            else
            {
                Debug.LogWarning("something wrong happened " + uiname);
            }
        }
        else {
            Debug.LogWarning("wrong dialog stack " + name + " " + uiname);
        }
    }

    /// <summary>
    /// Only reports problems: it warns for each stacked name, dialogs first and then popups, that
    /// has no widget list. It logs nothing when every name has one.
    /// </summary>
    public void LogCurrentStack() {
        foreach (var item in dialogstack)
        {
            List<UIWidget> lst = null;
            bool sts = dialogwidgetcollection.TryGetValue(item, out lst);
            if (!sts)
            {
                Debug.LogWarning("something wrong happened~~ " + item);
            }
        }

        foreach (var item in popupstack)
        {
            List<UIWidget> lst = null;
            bool sts = popupwidgetcollection.TryGetValue(item, out lst);
            if (!sts)
            {
                Debug.LogWarning("something wrong happened~~ " + item);
            }
        }
    }

    Stack<string> dialogstack = new Stack<string>();
    Stack<string> popupstack = new Stack<string>();

    Dictionary<string, List<UIWidget>> dialogwidgetcollection = new Dictionary<string, List<UIWidget>>();
    Dictionary<string, List<UIWidget>> popupwidgetcollection = new Dictionary<string, List<UIWidget>>();

    #region Protected Members

    private static BuilderFactory _instance;

    private Dictionary<UIWidget, IBuilder> _builders = new Dictionary<UIWidget, IBuilder>();
    #endregion


    #region Properties

    private void Awake()
    {
        _instance = this;
    }

    public static BuilderFactory Instance
    {
        get
        {
            return _instance;
        }
    }

    #endregion

    #region Method


    /// <summary>
    /// When we in the mode of manually building
    /// </summary>
    /// <param name="uiWidget">UI widget.</param>
    /// <param name="path">Path.</param>
    /// <param name="callBack">Call back.</param>
    /// <param name="needtempicon">Whether a temporary icon is needed.</param>
    public IBuilder Build(UIWidget uiWidget, string path, System.Action<bool> callBack = null, bool needtempicon = true)
    {
        IBuilder builder = null;

        // A widget holds at most one builder, so the previous one is released first, which unloads
        // its asset before the new path is loaded.
        if (_builders.ContainsKey(uiWidget))
        {
            Release(uiWidget);
        }

        builder = Create(uiWidget);

        if (builder != null)
        {
            builder.OnCompleteHandler = callBack;
            builder.needTempIcon = needtempicon;
            builder.Build(path);
            return builder;
        }
        D.error("can not build  " + uiWidget.GetType().ToString() + " type!");
        
        return null;
    }

    public IBuilder HandyBuild(UIWidget uiWidget, string path, System.Action<bool> callBack = null, bool needtempicon = true) 
    {
        Stack<string> stack = null;
        Dictionary<string, List<UIWidget>> dic = null;
        bool isdialog = false;
        if (dialogstack.Count > 0)
        {
            // Only the topmost entry of each stack is checked. A non-null result from
            // HasParentByName is taken to mean the widget sits under that UI.
            isdialog = null !=  Utils.HasParentByName(uiWidget.transform ,dialogstack.Peek());
        }
        bool ispopup = false;
        if (popupstack.Count > 0)
        {
            ispopup = null != Utils.HasParentByName(uiWidget.transform , popupstack.Peek());
        }
        if (isdialog)
        {
            stack = dialogstack; dic = dialogwidgetcollection;
        }
        // If both match, the popup wins because it is assigned second.
        if (ispopup)
        {
            stack = popupstack; dic = popupwidgetcollection;
        }
        if (stack != null)
        {
            string name = stack.Peek(); List<UIWidget> lst = null;
            bool sts = dic.TryGetValue(name, out lst);
            if (sts)
            {
                lst.Add(uiWidget);
            }
            else
            {
                Debug.LogWarning("can not find collection " + name);
            }
        }

        // The widget stays filed for later release even if Build then fails to create a builder.
        return Build(uiWidget, path, callBack, needtempicon);
    }

    /// <summary>
    /// Release the specified UIWidget when we unload it  
    /// </summary>
    /// <param name="uiWidget">UI widget.</param>
    public void Release(UIWidget uiWidget)
    {
        // Widgets without a builder are ignored, so a second call for the same widget does
        // nothing.
        if (_builders.ContainsKey(uiWidget))
        {
            IBuilder buidler = _builders[uiWidget];
            buidler.Release();

            _builders.Remove(uiWidget);
        }

    }
    #endregion
    /// <summary>
    /// Create by uiWidget instance
    /// </summary>
    /// <returns>The create.</returns>
    /// <param name="uiWidget">UI widget.</param>
    protected IBuilder Create(UIWidget uiWidget)
    {
        // The builder is chosen by widget class: UISprite, UITexture or UI2DSprite. Any other
        // widget yields null, which Build reports as an error.
        BaseBuilder builder = null;
        if (uiWidget is UISprite)
        {
            builder = new UISpriteBuilder();
        }
        else if (uiWidget is UITexture)
        {
            builder = new UITextureBuilder();

        }
        else if (uiWidget is UI2DSprite)
        {
            builder = new UI2DSpriteBuilder();
        }

        if (builder != null)
        {
            builder.Target = uiWidget.gameObject;
            // Fallback assets are copied into each builder when it is created, so changing them on
            // the factory later affects only builders created afterwards.
            builder.MissingAtlas = this.MissingAtlas;
            builder.MissingSpriteName = this.MissingSpriteName;
            builder.MissingTexture = this.MissingTexture;

            if (!_builders.ContainsKey(uiWidget))
            {
                _builders.Add(uiWidget, builder);
            }
            return builder;
        }
        return null;
    }

}
