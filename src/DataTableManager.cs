/*
 * Serves as a persistent front end to three data tables: UI texts, App Store in-app purchase items
 * and shop themes. Awake loads everything through the shared CDataManagerNavigator and caches one
 * manager per table. Each public getter then forwards a count, an index lookup or an id lookup to
 * the matching cached manager, so none of them can be used before Awake has run.
 */
using UnityEngine;
using System.Collections;

public class DataTableManager : SingletonMonoBehaviour<DataTableManager> {
    private CDT_UITextManager dataTableUITexts;

    private CDT_IAP_AppstoreManager dataTableIAP;

    private CDT_Shop_ThemeManager dataShop;

    private CDataManagerNavigator dataTableNavi = CDataManagerNavigator.Instance;

    protected override void Awake() {
        DontDestroyOnLoad(gameObject);
        base.Awake();
        // Load is called before any GetManager call, and every getter below relies on these three
        // fields being set here.
        dataTableNavi.Load();
        dataTableUITexts = dataTableNavi.GetManager<CDT_UITextManager>();
        dataTableIAP = dataTableNavi.GetManager<CDT_IAP_AppstoreManager>();
        dataShop = dataTableNavi.GetManager<CDT_Shop_ThemeManager>();
    }

    protected override IEnumerator Start() {
        return base.Start();
    }

    protected override void OnDestroy() {
        base.OnDestroy();
    }

    public int GetShopCount() {
        return dataShop.GetInfoSize();
    }

    public DT_Shop_Theme_Info GetShopInfo(int _indx) {
        return dataShop.GetInfoByIndex(_indx);
    }

    public DT_Shop_Theme_Info GetShopInfo(string _id) {
        return dataShop.GetInfo(_id);
    }

    public int GetIAPCount() {
        return dataTableIAP.GetInfoSize();
    }

    public DT_IAP_Appstore_Info GetIAPInfo(int _indx) {
        return dataTableIAP.GetInfoByIndex(_indx);
    }

    public DT_IAP_Appstore_Info GetIAPInfo(string _id) {
        return dataTableIAP.GetInfo(_id);
    }

    public int GetUITextsCount() {
        return dataTableUITexts.GetInfoSize();
    }

    public DT_UIText_Info GetUITextInfo(int _indx) {
        return dataTableUITexts.GetInfoByIndex(_indx);
    }

    public DT_UIText_Info GetUITextInfo(string _id) {
        return dataTableUITexts.GetInfo(_id);
    }
}
