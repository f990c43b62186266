/*
 * Runs LoadHighScores once, from Start, when the component starts.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadScoreList : MonoBehaviour {

	public GameObject oUIScoreTemplate;

	void Start () {
		LoadHighScores();
	}

	public void LoadHighScores () {
	}
}
