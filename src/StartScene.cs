/*
 * Shows this scene for three seconds, then loads the scene named game.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class StartScene : MonoBehaviour
{
	void Start()
	{
        StartCoroutine(DefferLoadScene());
	}

	private IEnumerator DefferLoadScene()
	{
        yield return new WaitForSeconds(3);
        SceneManager.LoadScene("game");
	}
}
