/*
 * Runs the login screen. On start it wipes saved data when COptions reports the saved data version
 * as too old, then records the app version. After that it loads local courses when there is no
 * connection, goes straight to OnLogin when already logged in, or refreshes an expired session.
 * Pressing an enter key while either credential field has focus calls Login, which a frame later
 * passes the field texts to CLoadContent.Login with OnLogin as the success path. OnLogin then
 * enables the navigation, loads courses, syncs the score and shows the teacher tab for teacher
 * profiles, or shows the error dialog if CConnection is still not logged in.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using TMPro;
using DoozyUI;
using System;
using UnityEngine.UI;

public class CLoginMenu : MonoBehaviour
{
	[SerializeField] TMP_InputField _username;
	[SerializeField] TMP_InputField _password;
	[SerializeField] TMP_Dropdown _usernameDropDown;

	[SerializeField] private RectTransform _content;
	[SerializeField] private TeacherTutorial _teacherTutorial;

	[SerializeField] private BottomMenu bottomMenu;

	bool offlineTeacher;
    void Awake()
    {
		CalculateStandaloneMargins();
		MainMenu.Inst.NavBarEnabled(false);
	}

    public void OnShow()
    {					
        _usernameDropDown.gameObject.SetActive(false);
    }

	/// <summary>
	/// Runs as a coroutine, so each yield null pushes the next step back by one frame.
	/// </summary>
	private IEnumerator Start()
	{
		yield return null;		
        OnShow();

		yield return null;

		if(COptions.Inst.IsSavedDataVersionTooOld())
		{
			// A failed removal is caught and logged, so SaveData.Reset still runs.
			try
			{
				MainMenu.Inst.RemoveData(true);
			}
			catch (System.Exception)
			{
				print("No se encontraron datos guardados a borrar");
			}
			SaveData.Reset();
		}

		yield return null;
		COptions.Inst.SetAppVersion();

		// When the device is connected but neither logged in nor expired, none of the branches
		// runs and the screen waits for a manual login.
		if(!CConnection.isConnected)
		{
			Debug.Log("No connection!");
			OnGetCourses();	
		}
		else if(CConnection.LoggedIn)
		{
			OnLogin();
		}
		else if(CConnection.Expired)
		{
			CLoadContent.Inst.RefreshLogin(OnLogin);
		}
	}

	void OnGetCourses()
	{
		Index.Inst.FillCourses();

		// After one frame, opens the tab at index 3 if GlobalValues.afterSearchButtons is set,
		// otherwise the tab at index 0.
		GlobalValues.ExecuteNextFrame(() =>
		{
			if(GlobalValues.afterSearchButtons == true)
			{
				bottomMenu.ShowMenu(3);
			}else
			{
				bottomMenu.ShowMenu(0);
			}
		});


	}

	public void Login(bool offlineTeacher = false)
	{
		this.offlineTeacher = offlineTeacher;

		// Deferred by one frame; focus is cleared before the field texts are read and sent.
		GlobalValues.ExecuteNextFrame(() =>
		{
			EventSystem.current.SetSelectedGameObject(null);					
			CLoadContent.Inst.Login(_username.text, _password.text, OnLogin, OnLoginError);
		});
	}

	void LoginOffline(Action aCallback, Action<long,string> aErrorCallback = null)
	{
		Debug.Log("LoginOffline1");
		Debug.Log(OfflineLogin.Instance.ToString());
		OfflineLogin.Instance.Login(CConnection.Token,aCallback, aErrorCallback);
	}

	void LoginOffline(string user, string pass, Action aCallback, Action<long, string> aErrorCallback = null)
    {
		Debug.Log("LoginOffline2");
		Debug.Log(OfflineLogin.Instance.ToString());
		OfflineLogin.Instance.Login(user, pass, aCallback,aErrorCallback);	
	}

	public void OnLoginError(long errorCode, string errorMessage)
    {
		Debug.LogWarning("LoginError: " + errorCode + " " + errorMessage);
		Debug.LogWarning("User: " + _username.text);
    }

	public void OnLogin()
	{		
        MainMenu.Inst.NavBarEnabled(true);
		BottomMenu.Inst.EnableTeacherMenu(false);
		// OnLogin also serves as the refresh callback, so it checks LoggedIn again instead of
		// assuming success.
		if(CConnection.LoggedIn)
		{
			BottomMenu.Inst.ShowMenu(0);
			CLoadContent.Inst.GetCourses(OnGetCourses);
			CGameSave.Inst.SyncScore();
			SaveData.Save();
			MainMenu.Inst.RefreshStudentsList();
			MainMenu.Inst.ShowNavBar(true);
			BottomMenu.Inst.EnableTeacherMenu(CConnection.UserProfile.is_teacher);
		}
		else
		{
			CLoadContent.Inst.ShowError();
			Debug.Log("COptions.Inst.usernames.Count: " + COptions.Inst.usernames.Count);
			foreach(string u in COptions.Inst.usernames)
            {
				Debug.Log(u);
            }
		}

	}

	public void CreateUser()
	{
	}

	private void Update()
	{
		// Enter submits only while the username or password field is selected.
		if(IntroPressed())
		{
			if(EventSystem.current.currentSelectedGameObject == _username.gameObject ||
			EventSystem.current.currentSelectedGameObject == _password.gameObject)
			{
				Login();
			}
		}
	}

	bool IntroPressed()
    {
        for(int i = 0; i < GlobalValues.Inst._enterKeys.Length; i++)
        {
            if(Input.GetKeyDown(GlobalValues.Inst._enterKeys[i]))
            {
                return true;
            }
        }
        return false;
    }

	public void SelectUser(int aIndex)
	{
		// Indices outside the saved username list are ignored.
		if(aIndex >= 0 && aIndex < COptions.Inst.usernames.Count)
		{
			_username.text = COptions.Inst.usernames[aIndex];
		}
	}

	public void CalculateStandaloneMargins()
	{
		// Narrows the content width by a percentage of the screen width; a 1920 px screen at 10
		// percent takes 192 off sizeDelta.x. It is called from Awake, so it runs once.
		_content.sizeDelta = new Vector2(_content.sizeDelta.x - Screen.width*GlobalValues.Inst._standaloneMarginPercent/100f, _content.sizeDelta.y);
	}

}
