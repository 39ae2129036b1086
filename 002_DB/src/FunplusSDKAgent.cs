/*
 * Handles Funplus SDK install results: success runs a one-shot handler, and an error logs its code
 * and restarts the game through NetWorkDetector.
 */
using System;
using Funplus;
using UnityEngine;

public class FunplusSDKAgent : FunplusSdk.IDelegate{

    public const string FUNPLUS_SDK_NAME = "FunplusSDK";
    
    public Action OnInstallSuccessHandler;
    public void OnSdkInstallSuccess(string config)
    {
        if (OnInstallSuccessHandler != null)
        {
            OnInstallSuccessHandler();
            // Cleared after the call so a second success notification won't run it again; the
            // config string is ignored.
            OnInstallSuccessHandler = null;
        }
    }
    public void OnSdkInstallError(FunplusError error)
    {
        D.error ("[SdkInstallError]" + error.GetErrorCode());
        NetWorkDetector.Instance.RestartGame();
    }

}
