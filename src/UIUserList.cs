/*
 * Builds a scrollable list of student buttons from a User array, one clone of userPrefab per
 * student, and raises eventOnUserClick with the clicked User. InvokeInitialize sets the data and
 * starts the Initialize coroutine. The dictionary it fills maps each User to its button, so
 * UpdateItemList and ClearListElements can later find or remove that student's item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

public class UIUserList : MonoBehaviour
{
    [Header("Assets")]
    public GameObject userPrefab;
    public RectTransform listContainer;
    public ScrollRect scrollContent;


    [Header("Values")]
    public bool autoStart = false;
    public User[] userList;

    [Header("Events")]
    public ClickEvent eventOnUserClick;

    /// <summary>
    /// Keyed by User instances; User does not override equality, so a lookup needs the same object
    /// that was listed.
    /// </summary>
    Dictionary<User, Button> uiUsersList;

    bool dragging;
    bool loaded;

    #region Public Methods

    [Serializable]
    public class ClickEvent : UnityEvent<User>
    {
    }

    [Serializable]
    public class User
    {
        public int id;
        public string name;
        public string surname;
        public string group;
        public int stars;
        public int maxStars;
        public CConnection.Profile profile;

        public User(int id, string name, string surname, string group = "", int stars = 0, int maxStars = 0)
        {
            this.id = id;
            this.name = name;
            // Commas are removed so the only comma in the shown label is the one UpdateItemList
            // puts between surname and name.
            this.surname = surname.Replace(",","");
            this.group = group;
            this.stars = stars;
            this.maxStars = maxStars;
        }

        public User(CConnection.Profile user, string groupTitle = "")
        {
            this.id = user.id;
            this.name = user.first_name;
            this.surname = user.last_name.Replace(",", "");
            this.group = groupTitle;
            this.stars = user.curricula_earned_stars;
            this.maxStars = user.total_curricula_stars;
            this.profile = user;
        }
    }


    void Start()
    {
        if (autoStart)
        {
			InvokeInitialize ();
        }
    }

    /// <summary>
    /// A null or empty array hides the template and returns before Initialize, so no items are
    /// built.
    /// </summary>
    public void InvokeInitialize(params User[] users)
    {
        this.gameObject.SetActive(true);

        this.userList = users;

        if (userList == null || userList.Length == 0)
        {
            this.userPrefab.SetActive(false);

            return;
        }
        
        StartCoroutine(Initialize());
    }
	/// <summary>
	/// A call with no arguments binds to this overload rather than the params one, so it lists
	/// whatever userList was set in the inspector.
	/// </summary>
	public void InvokeInitialize()
	{
		this.gameObject.SetActive(true);
        StartCoroutine(Initialize());
	}

    private IEnumerator Initialize()
    {
        uiUsersList = new Dictionary<User, Button>();
        for (int i = 0; i < userList.Length; i++)
        {
            // The template lives in the container itself; each clone is switched on explicitly,
            // and the template is hidden once all clones exist.
            var item = Instantiate(userPrefab, listContainer.transform);
            var btn = item.GetComponent<Button>();
            

            btn.gameObject.SetActive(true);

            //We disable all tooltips but the first to optimize performance
            if(i != 0)
            {
                var tooltip = btn.GetComponentInChildren<Tooltip>();
                if(tooltip)
                {
                    tooltip.ForceDisable();
                }
            }

            // A User listed twice makes Add throw, which ends the coroutine at that entry.
            uiUsersList.Add(userList[i], btn);

            //Actualizate item values
            UpdateItemList(userList[i], item);

            // Copying i gives each listener its own index; capturing the loop variable directly
            // would make every button report the final value.
            int index = i;
            btn.onClick.AddListener(() => { OnButtonClick(index); });
        }

        userPrefab.SetActive(false);

        // Waiting one frame lets the new items be laid out before the scroll is reset; 1 is the
        // top of the vertical range.
        yield return null;

        scrollContent.verticalNormalizedPosition = 1f;

        loaded = true;
    }

    public void OnDragging()
    {
        dragging = true;
    }
    public void OnRelease()
    {
        dragging = false;
    }

    public void OnButtonClick(int elementIndex)
    {
        Debug.Log(userList[elementIndex].id);

        eventOnUserClick.Invoke(userList[elementIndex]);
    }

    public void UpdateItemList(User user)
    {
        UpdateItemList(user,uiUsersList[user].gameObject);
    }
    public void UpdateItemList(User user, GameObject item)
    {
        // Labels are found by child name, so the item must contain TMPName, which shows the
        // surname, a comma, then the name.
        item.transform.Find("TMPName").GetComponent<TextMeshProUGUI>().text = user.surname + ", " + user.name;

        var tmpGroup = item.transform.Find("TMPGroup");
        var tmpStars = item.transform.Find("ContainerStars/TMPStars");

        // The group and stars labels are optional; stars show as earned over maximum, for example
        // 3/5.
        if (tmpGroup != null)
        {
            item.transform.Find("TMPGroup").GetComponent<TextMeshProUGUI>().text = user.group;
        }
        if (tmpStars != null)
        {
            item.transform.Find("ContainerStars/TMPStars").GetComponent<TextMeshProUGUI>().text = user.stars + "/" + user.maxStars;
        }
    }

    public void ClearListElements()
    {
        if (userList != null)
        {
            for (int i = 0; i < userList.Length; i++)
            {
                // Each item is reached through its User in the dictionary, so this has to run
                // while userList still holds the listed users.
                Destroy(this.uiUsersList[this.userList[i]].gameObject);
            }
        }

        if (this.uiUsersList != null)
        {
            this.uiUsersList.Clear();
        }

        this.userList = null;
    }
    #endregion
}
