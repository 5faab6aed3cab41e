using UnityEngine;
using UnityEngine.UI;

public class CrystalsCount : MonoBehaviour 
{
    // Use this for initialization
    void Start () 
    {
        Show();
	}
	
	// Update is called once per frame
	void Update () 
    {
  
	}

    public void Show()
    {
        // This reads the saved crystal count when called. Callers must call Show again after
        // changing the value.
        GetComponent<Text>().text = GameController.Instance.Passport.Cry.Value.ToString();
    }
}
