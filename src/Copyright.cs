using System;
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;

public class Copyright : MonoBehaviour {

	public Text text;

	private void Start(){
		text.text = RenneVo.Tools.LanguageManager.Format ("copyright", DateTime.Now);
	}

	public void WebsiteClicked(){
		SolmebexUtilities.OpenURL ("http://www.studio.example");
	}
}
