using UnityEngine;
using UnityEngine.SceneManagement;

// Returns to launch or moves to next scene on escape key up
public class LoadNextSceneOnBtnEscape : MonoBehaviour
{
	void Start ()
	{
		LoadNextSceneOnBtnEscape[] instances = FindObjectsOfType<LoadNextSceneOnBtnEscape>();

		// Only the first instance found persists across loads. Any other removes just this
		// component, not its GameObject.
		if (instances.Length > 1 && instances[0] != this)
			Destroy(this);
		else
			DontDestroyOnLoad(gameObject);
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (Input.GetKeyUp(KeyCode.Escape))
		{
			int newIndex = SceneManager.GetActiveScene().buildIndex;
			newIndex++;
			// After the last build index, loading wraps back to scene 0.
			if (newIndex >= SceneManager.sceneCountInBuildSettings)
				newIndex = 0;

			SceneManager.LoadScene(newIndex);
		}
	}
}
