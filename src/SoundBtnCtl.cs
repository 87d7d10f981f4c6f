using UnityEngine;
using UnityEngine.UI;

public class SoundBtnCtl : MonoBehaviour {

    public Sprite openSp;
    public Sprite closeSp;

	// Use this for initialization
	void Start () {
		// 0 means sound on, which matches GameManager.SoundClick.
		if(PlayerPrefs.GetInt(GameManager.SOUND_KEY) == 0){

            gameObject.GetComponent<Image>().sprite = openSp;
        }else{

            gameObject.GetComponent<Image>().sprite = closeSp;
        }
	}
	
	// Update is called once per frame
	void Update () {
		
	}

}
