using UnityEngine;

public class IndexSettings : MonoBehaviour
{	

    #region LOG OUT BUTTON

    public void Unlogin()
    {
        cconection.Logout();
    }

    #endregion

    CConnection cconection;
    // Start is called before the first frame update
    void Start()
    {
        cconection = FindObjectOfType<CConnection>();
    }

    // Update is called once per frame
    void Update()
    {

    }
}
