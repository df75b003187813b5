/*
 * Registers each view and each named command with the facade when the component is enabled, then
 * either starts a local database update or hides the loading view and opens the menu view. Views
 * are built from this component's game object. The branch depends on the static
 * GlobalInformation.isNeedUpdateDB flag, which starts true.
 */
using UnityEngine;

public class AppFacade : Facade
{
    public AppFacade() { }

    // 执行启动处理 
    void OnEnable()
    {
        RegisterView(LoadingView.GetInstance(gameObject));
        RegisterView(MenuView.GetInstance(gameObject));
        RegisterView(CaseView.GetInstance(gameObject));
        RegisterView(WarningView.GetInstance(gameObject));
        RegisterView(SearchView.GetInstance(gameObject));
        RegisterView(DebugShow.GetInstance(gameObject));

        RegisterController("ShareCommand", new ShareCommand());
        RegisterController("SundryCommand", new SundryCommand());
        RegisterController("FileCommand", new FileCommand());
        RegisterController("AssetCommand", new AssetCommand());
        RegisterController("UICommand", new UICommand());
        RegisterController("DebugCommand", new DebugCommand());
        RegisterController("EncodeCommand", new EncodeCommand());

        // Views are registered above before these calls, so the notifications, addressed by view
        // name, have a target. The update path needs an UpdateLocalDatabase component on this same
        // game object.
        if(GlobalInformation.isNeedUpdateDB){
            gameObject.GetComponent<UpdateLocalDatabase>().StartUpdateLocalDB();
        }else{
            Facade.Instance.ExcuteToView(new INotifier(
                "LoadingView", "ShowOrHide", false, null));
            Facade.Instance.ExcuteToView(new INotifier(
                "MenuView", "Open", null, null));
        }
    }
}
