/*
 * Implements the Funplus Facebook delegate interface. Only OnGetUserDataSuccess does anything: it
 * stores the user and then raises OnFetchUserDataSuccess. Every other success and error callback,
 * including OnGetUserDataError, is empty.
 */
using System;
using System.Collections.Generic;
using Funplus;
using UnityEngine;

public class FunplusFacebookAgent : FunplusFacebook.IDelegate
{
    /// <summary>
    /// Carries no arguments, so subscribers read UserData from this agent.
    /// </summary>
    public event Action OnFetchUserDataSuccess;
    public FunplusSocialUser UserData { get; private set; }
    
    public void OnAskFriendsPermission(bool result)
    {
    }
    public void OnAskPublishPermission(bool result)
    {
    }

    public void OnGetUserDataSuccess(FunplusSocialUser user)
    {
        // Set before the event fires so that handlers see the new user.
        UserData = user;
        if (OnFetchUserDataSuccess != null)
        {
            OnFetchUserDataSuccess();
        }
    }

    /// <summary>
    /// An error leaves UserData as it was and raises nothing, so subscribers get no signal of
    /// failure.
    /// </summary>
    public void OnGetUserDataError(FunplusError error)
    {
    }

    public void OnGetGameFriendsSuccess(List<FunplusFBFriend> friends)
    {
    }
    public void OnGetGameFriendsError(FunplusError error)
    {
    }

    public void OnGetGameInvitableFriendsSuccess(List<FunplusFBFriend> friends)
    {
    }
    public void OnGetGameInvitableFriendsError(FunplusError error)
    {
    }

    public void OnSendGameRequestSuccess(string result)
    {
    }
    public void OnSendGameRequestError(FunplusError error)
    {
    }

    public void OnShareSuccess(string result)
    {
    }
    public void OnShareError(FunplusError error)
    {
    }
    
    public void OnOpenGraphStoryShareSuccess(string result)
    {
    }
    public void OnOpenGraphStoryShareError(FunplusError error)
    {
    }


}
