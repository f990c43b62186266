using UnityEngine;
using UnityEngine.UI;

public class AchievementPopup : MonoBehaviour {
    public Text TextToSet;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
    /// <summary>
    /// Destroys the whole popup object, not just this component.
    /// </summary>
    public void Closepanel()
    {
        Destroy(gameObject);
    }

    public void SetText(string textValue)
    {
        TextToSet.text = textValue;
    }
}
