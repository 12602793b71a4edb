using UnityEngine;
using System.Collections;
using DefineBuddy;

/// <summary>
/// The last step of the server login (SetupLogin.Login): an account not yet tied to Facebook signs
/// in to Facebook and is tied to it on the server (OuterAccount). Whether that succeeds, fails or is
/// cancelled, the game then goes on to the main menu or the tutorial.
/// </summary>
public class FacebookConnector : MonoBehaviour
{
    /// <summary>
    /// An account that already uses Facebook signed in during RequestLoginMessage and goes on at
    /// once.
    /// </summary>
    public void AuthFacebook()
    {
        if (DefineNetwork.m_idFaceBook != 0)
        {
            DefineNetwork.LoadLevelMainOrTutorial();
            return;
        }

        SingletonMonoBehaviour<SNSMng>.Instance.Initiate(null);
        SingletonMonoBehaviour<SNSMng>.Instance.Login(SNSMng.SNS.Facebook, LoginSuccess, LoginError, LoginCancel);
    }

    void LoginSuccess(string userId, string accessToken)
    {
        StartCoroutine(DefineNetwork.RequestOuterAccountMessage(DefineNetwork.m_ukey, DefineNetwork.m_skey, (int)OuterAccountType.Facebook, userId, accessToken, ConnectedOuterAccount, CancelledOuterAccount));
    }

    void LoginError(string error)
    {
        DebugLog.w(error);
        DefineNetwork.LoadLevelMainOrTutorial();
    }

    void LoginCancel()
    {
        DefineNetwork.LoadLevelMainOrTutorial();
    }

    void ConnectedOuterAccount()
    {
        DefineNetwork.LoadLevelMainOrTutorial();
    }

    void CancelledOuterAccount()
    {
        DefineNetwork.LoadLevelMainOrTutorial();
    }
}
