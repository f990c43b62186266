/*
 * Shows a loading notice, then starts loading the scene at the given build index asynchronously.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class UI_LoadScene : MonoBehaviour {

	public Notify oNotify;

	public void LoadLevel(int a_iLevelNumber)
	{
		oNotify.Loading ("Loading");
		SceneManager.LoadSceneAsync (a_iLevelNumber);
	}
}
