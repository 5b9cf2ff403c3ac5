using UnityEngine;
using UnityEngine.UI;

public class ButtonHideShow : MonoBehaviour
{
    /// <summary>
    /// This flag is the only state consulted, so it has to stay in step with the panel's active
    /// state.
    /// </summary>
    private bool ChecklistPanelHidden = true;
    public Image ChecklistImage;
    public Button ShowHideButton;

    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        if (ShowHideButton != null)
        {
            ShowHideButton.onClick.AddListener(ShowOrHideButton);
        }
        

        // ChecklistImage must be assigned. The panel starts hidden to match the flag.
        ChecklistImage.gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void ShowOrHideButton()
    {
        if(ChecklistPanelHidden == true)
        {
            ChecklistImage.gameObject.SetActive(true);
            ChecklistPanelHidden = false;
        }
        else
        {
            ChecklistImage.gameObject.SetActive(false);
            ChecklistPanelHidden = true;
        }
    }
}
