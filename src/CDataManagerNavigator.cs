/*
 * Maps each table manager type to its singleton so callers can fetch one with GetManager<T>. The
 * map is filled once, on the first lookup or an explicit Load, and reading each manager's Instance
 * there triggers that manager's resource load. Unregistered types return default(T), which is null
 * for classes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public sealed class CDataManagerNavigator
{
    /// <summary>
    /// Always returns the persistent data path; assigned values are discarded.
    /// </summary>
    public string g_szRootPath
    {
        get { return Application.persistentDataPath; }
        set { }
    }
    public bool g_bIsEncoding { get; set; }
    #region Singleton object
    private static readonly CDataManagerNavigator instance = new CDataManagerNavigator();
    private CDataManagerNavigator() {  g_bIsEncoding = false; }
    public static CDataManagerNavigator Instance
    {
        get { return instance; }
    }
    #endregion

    private Dictionary<Type, object> Navigator = new Dictionary<Type, object>();


    public void Load()
    {
        if (this.Navigator.Count != 0)
        {
            return;
        }

        this.Navigator.Add(typeof(CDT_UITextManager), CDT_UITextManager.Instance);
        this.Navigator.Add(typeof(CDT_IAP_AppstoreManager), CDT_IAP_AppstoreManager.Instance);
        this.Navigator.Add(typeof(CDT_Shop_ThemeManager), CDT_Shop_ThemeManager.Instance);
    }

    public T GetManager<T>()
    {
        if (this.Navigator.Count == 0)
        {
            this.Load();
        }

        if (!this.Navigator.ContainsKey(typeof(T)))
        {
            return default(T);
        }

        return (T)this.Navigator[typeof(T)];
    }

}
