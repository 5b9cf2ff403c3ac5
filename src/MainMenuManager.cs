using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Handles the main menu buttons by loading scenes by name. These names must match the scenes in
/// the build settings.
/// </summary>
public class MainMenuManager : MonoBehaviour
{
    public void StartGame()
    {
        // A new game: there is no DataManager yet on the first start
        if (DataManager.Instance != null)
        {
            DataManager.Instance.ResetAllData();
        }
        SceneManager.LoadScene("Board");
    }

    // Options Menu scene, clicked on from main menu  
    public void OptionsMenu()
    {
        SceneManager.LoadScene("OptionsMenu");
    }


    public void QuitGame()
    {
        Application.Quit();
    }
    void Start()
    {

    }

    // Update is called once per frame  
    void Update()
    {

    }
}
