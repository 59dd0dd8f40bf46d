/*
 * Clears a UI Text on start and logs the result of parsing "deprecated" as a FrontEnd_Status.
 */
using UnityEngine;
using UnityEngine.UI;


[System.Serializable]
public class Test
{
    public bool test;
}
public class GenericTests : MonoBehaviour {

    [SerializeField]
    Text text;

    [SerializeField]
    private string key;
    public string Key
    {
        get
        {
            return key;
        }
        // Unity's serializer writes key directly, so inspector edits skip this setter and its log.
        set
        {
            key = value;
            Debug.Log("Rewrite");
        }
    }
	// Use this for initialization
	void Start ()
    {
        text.text = string.Empty;
        FrontEnd_Status? n = EnumsHelper.TryParse<FrontEnd_Status>("deprecated");
        Debug.Log(n);
    }
	
    public void Log(string str)
    {
        text.text += "\n" + str;
    }
}
