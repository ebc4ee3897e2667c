/*
 * Keeps one scene loader alive across scene loads, loading scenes by name and reporting the active
 * scene's name.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>Loads the game's scenes by name; one instance, kept across scene loads.</summary>
public class LoadScenesManager : MonoBehaviour
{
    public static LoadScenesManager Instance;

    void Awake()
    {
        // Every scene adds its own copy, so a later copy destroys itself and returns, leaving
        // Instance on the first one.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void LoadScene(string sceneName)
    {
        SceneManager.LoadScene(sceneName);
    }

    public string GetActiveSceneName()
    {
        return SceneManager.GetActiveScene().name;
    }
}
