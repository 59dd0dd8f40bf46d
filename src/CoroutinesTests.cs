/*
 * Logs lifecycle and coroutine events into a UI Text while a counting coroutine runs. Start
 * launches CountCoroutine, and regaining application focus after losing it stops the coroutine
 * held in cr and starts one labelled crStr. Every coroutine shares the counter i and the handle
 * cr.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CoroutinesTests : MonoBehaviour {

    public Text text;
    Coroutine cr;
    int i = 0;
    public string crStr = "Secondary";

    bool hasFocus = false;
    public void Log(string str)
    {
        text.text += "\n" + str;
    }
  
    void Awake()
    {
        Log("Awake");
        hasFocus = true;
    }
    void Start()
    {
        Log("CR Starting");
        hasFocus = true;
        cr = StartCoroutine(CountCoroutine("Starting"));
    }

    void OnApplicationFocus(bool focusStatus)
    {
        // hasFocus is already true from Awake and Start, so the first focus-true event is ignored;
        // only a false followed by true restarts the count.
        if (focusStatus && !hasFocus)
        {
            Log("App Focus");
            if (cr != null)
            {
                StopCoroutine(cr);
                Log("STOP CR at " + i);
            }
            Log("CR " + crStr);
            cr = StartCoroutine(CountCoroutine(crStr));
        }
        hasFocus = focusStatus;
    }

    IEnumerator CountCoroutine(string test)
    {
        i = 0;
        while(i < 5)
        {
            Log(test + " " + i);
            i++;
            yield return new WaitForSeconds(1);
        }
        // After five counts the coroutine stops whatever cr holds and starts a replacement before
        // its second loop.
        if (cr != null)
        {
            Log("STOP CR at " + i);
            StopCoroutine(cr);
        }
        Log("CR " + crStr);
        cr = StartCoroutine(CountCoroutine(crStr));
        Log("Completeing " + test);
        i = 0;
        while (i < 5)
        {
            Log(test + " B " + i);
            i++;
            yield return new WaitForSeconds(1);
        }
    }
}
